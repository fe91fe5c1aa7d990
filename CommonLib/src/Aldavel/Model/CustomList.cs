/*
 * Simple name-and-value holders. The non-generic class pairs a string DisplayName with an int Id,
 * and the generic class lets callers choose both types. Each can be built empty and filled through
 * setters, or filled by one constructor call.
 */
namespace Aldavel.Model
{
	public class CustomList : ICustomList
	{
		private int _id;
		private string _displayName;
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		public CustomList()
		{

		}
		/// <summary>
		/// The display name comes first and the id second, which is the reverse of the property
		/// order above.
		/// </summary>
		public CustomList(string displayName, int id)
		{
			DisplayName = displayName;
			Id = id;
		}
	}

	public class CustomList<M, T> : ICustomList<M, T>
	{
		private M _displayName;
		private T _value;
		public M DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		public T Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public CustomList()
		{

		}
		public CustomList(M displayName, T value)
		{
			DisplayName = displayName;
			Value = value;
		}
	}

}
