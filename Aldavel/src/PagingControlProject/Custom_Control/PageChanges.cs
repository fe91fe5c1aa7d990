/*
 * Names the paging moves: first, previous, current, next and last page.
 */
namespace PagingControlProject.Custom_Control;

internal enum PageChanges
{
    First,

    Previous,

    Current,

    Next,

    Last
}
