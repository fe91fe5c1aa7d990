/*
 * Declares two list-entry contracts: a display name with an integer id, and a generic
 * display-value pair.
 */
namespace Aldavel.Model {

    public interface ICustomList {
        string DisplayName { get; set; }
        int Id { get; set; }
    }

    public interface ICustomList<M, T> {
        public M DisplayName { get; set; }
        public T Value { get; set; }
    }

}
