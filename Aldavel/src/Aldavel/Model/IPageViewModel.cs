/*
 * Page view model contract: an id, a title and a view-change event.
 */
namespace Aldavel.Model;

public interface IPageViewModel
{
    event EventHandler<EventArgs<string>> ViewChanged;
    string PageId { get; set; }
    string Title { get; set; }
}
