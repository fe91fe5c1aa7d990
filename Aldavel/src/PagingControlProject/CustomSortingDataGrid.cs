/*
 * A DataGrid that never sorts its own rows. Each header click is marked handled, the clicked
 * column's arrow steps to its next direction, and the header text with that direction goes to the
 * bound SortCommand, which has to reorder the data itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PagingControlProject
{
    public class CustomSortingDataGrid : DataGrid
    {
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.Register(
                "SortCommand", typeof(ICommand), typeof(CustomSortingDataGrid), new PropertyMetadata(default(ICommand)));

        public CustomSortingDataGrid()
        {
            Sorting += OnSorting;
        }

        private void OnSorting(object sender, DataGridSortingEventArgs eventArgs)
        {
            // Handled is set before the null check, so with no SortCommand bound a header click
            // changes nothing at all.
            eventArgs.Handled = true;
            if (SortCommand != null)
            {
                var column = eventArgs.Column;
                var sortDirection = GetNextSortDirection(column.SortDirection);
                column.SortDirection = sortDirection;
                SortCommand.Execute(new SortData(column.Header.ToString(), sortDirection, null));
            }
        }

        public ICommand SortCommand
        {
            get { return (ICommand)GetValue(SortCommandProperty); }
            set { SetValue(SortCommandProperty, value); }
        }

        /// <summary>
        /// Cycles from none to ascending to descending and back to none, so a third click on the
        /// same column clears its sort.
        /// </summary>
        private ListSortDirection? GetNextSortDirection(ListSortDirection? sortDirection)
        {
            if (sortDirection == null)
            {
                return ListSortDirection.Ascending;
            }
            else if (sortDirection == ListSortDirection.Ascending)
            {
                return ListSortDirection.Descending;
            }
            else
            {
                return null;
            }
        }
    }
}
