/*
 * Wraps a string in Data and returns its characters in reverse order from Reverse.
 */
using System;
using System.Linq;
using Aldavel.Model.MvvmNavigateViews;

namespace Aldavel.Model
{
  public  class DataModel : IDataModel
    {
        public string Data { get; set; }

        public string Reverse()
        {
            // A null passed to the second constructor makes ToCharArray throw; for example, "abc"
            // comes back as "cba".
            char[] charArray = Data.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        public DataModel()
        {
            Data = "";
        }
        public DataModel(string data)
        {
            Data = data;
        }
    }
}
