/*
 * Contract for a model holding a string Data value and a Reverse method returning a string.
 */
namespace Aldavel.Model.MvvmNavigateViews
{
    public interface IDataModel
    {
        string Data { get; set; }
        string Reverse();
    }
}
