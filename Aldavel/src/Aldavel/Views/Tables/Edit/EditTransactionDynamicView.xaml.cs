/*
 * Turns user actions in a transaction DataGrid into calls to the view model's
 * MouseDoubleClickedCommand, passing the grid's current row item. Three routes lead there:
 * starting an edit in the column shown at display position 1, moving the current cell into a
 * column sorted by ProductName, Name or Sr., and double-clicking a ProductName or Name cell. Each
 * route first checks that the control's own DataContext is an EditTransactionViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using AutocompleteUserControlMVVM;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Model;


namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditTransactionDynamicView.xaml
    /// </summary>
    public partial class EditTransactionDynamicView : UserControl
    {
        public EditTransactionDynamicView()
        {
            InitializeComponent();            
        }
        /// <summary>
        /// Fires when a cell switches into edit mode; the editing TextBox is handed over through
        /// the event arguments.
        /// </summary>
        private void DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var grid = sender as DataGrid;
            
                // No current cell or column means there is no row to pass, so nothing runs.
                if (grid?.CurrentCell == null) return;
                if (grid.CurrentCell.Column == null) return;

                // Matches on the column's current on-screen position, not its binding, so
                // reordering the columns changes which column triggers this.
                if (e.Column.DisplayIndex == 1)
                {
                    if (e.EditingElement is TextBox editableTextBox)
                    {
                        // Deferred through the dispatcher so the command runs after the edit setup
                        // finishes; CurrentItem is read when the callback runs, not when the event
                        // fires.
                        editableTextBox.Dispatcher.BeginInvoke(() =>
                        {
                            var dataContext = grid.CurrentItem;

                            // Tests the UserControl's DataContext, not the row item held in the
                            // local dataContext variable.
                            if (DataContext is not EditTransactionViewModel viewmodel)
                                return;

                            viewmodel.MouseDoubleClickedCommand.Execute(dataContext);
                        });
                    }
                }
            
        }
        /// <summary>
        /// Runs whenever the current cell moves, for example by keyboard or click, so entering one
        /// of the matched columns fires the command without a double-click.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid?.CurrentCell == null) return;
            if (grid.CurrentCell.Column == null) return;

            // Columns are identified by SortMemberPath, so a matching column needs that path set
            // in XAML; "Sr." is compared as literal text.
            if (grid.CurrentCell.Column.SortMemberPath == "ProductName" || grid.CurrentCell.Column.SortMemberPath == "Name" || grid.CurrentCell.Column.SortMemberPath == "Sr.")
            {
                var dataContext = grid.CurrentItem;

                if (DataContext is not EditTransactionViewModel viewmodel)
                    return;

                viewmodel.MouseDoubleClickedCommand.Execute(dataContext);

            }
        }
        
        /// <summary>
        /// The sender is expected to be the DataGridRow, while e.OriginalSource is the innermost
        /// visual element that was clicked.
        /// </summary>
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Get the DataGridCell that was double-clicked
            var dependencyObject = (DependencyObject)e.OriginalSource;
            // Walks up from the clicked element until it reaches a DataGridCell or runs out of
            // parents.
            while (dependencyObject != null && !(dependencyObject is DataGridCell))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            // A click on a row header or on padding outside every cell reaches the top of the tree
            // without finding a cell, so it is ignored.
            if (dependencyObject is not DataGridCell cell)
                return;

            // Check if the column is "ProductName" or "Name"
            if (cell.Column.SortMemberPath == "ProductName" || cell.Column.SortMemberPath == "Name")
            {
                // Get the DataGridRow that contains the cell
                var row = sender as DataGridRow;

                if (row != null)
                {
                    var viewModel = DataContext as EditTransactionViewModel;

                    // Execute the ViewModel command
                    if (viewModel?.MouseDoubleClickedCommand?.CanExecute(row.Item) == true)
                    {
                        viewModel.MouseDoubleClickedCommand.Execute(row.Item);
                    }
                }
            }
        }
       
    }
}
