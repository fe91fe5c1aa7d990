/*
 * Opens a properties window when a grid column header is clicked. Setting OpenDialogOnClick to
 * true hooks the grid's Loaded event. On each load the handler walks the columns and wires Click
 * on every column whose Header object is itself a DataGridColumnHeader. A click builds a new
 * FieldPropertiesViewModel, subscribes its OnSave event and shows an EditItemWindow bound to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Aldavel.ViewModel.Tables.Edit;
using Red_Inventory_Management.Views;

namespace Aldavel.ViewModel.Behaviour
{
    public static class DataGridBehaviourForHeaderClick
    {
        public static readonly DependencyProperty OpenDialogOnClickProperty =
        DependencyProperty.RegisterAttached("OpenDialogOnClick",
                typeof(bool), typeof(DataGridBehaviourForHeaderClick), new PropertyMetadata(false, OnOpenDialogOnClickChanged));

        public static bool GetOpenDialogOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenDialogOnClickProperty);
        }

        public static void SetOpenDialogOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenDialogOnClickProperty, value);
        }

        /// <summary>
        /// Only a DataGrid reacts; other targets are ignored.
        /// </summary>
        private static void OnOpenDialogOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid != null)
            {
                if ((bool)e.NewValue)
                {
                    dataGrid.Loaded += DataGrid_Loaded;
                }
                else
                {
                    dataGrid.Loaded -= DataGrid_Loaded;
                }
            }
        }

        /// <summary>
        /// Loaded can fire again when the grid is shown again, so the Click handler is detached
        /// before it is attached and each header keeps a single handler.
        /// </summary>
        private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
                return;

            foreach (var column in dataGrid.Columns)
            {
                // Columns whose Header is plain text or any other object are skipped, since only a
                // DataGridColumnHeader raises Click.
                var header = column.Header as DataGridColumnHeader;
                if (header != null)
                {
                    header.Click -= Header_Click;
                    header.Click += Header_Click;
                }
            }
        }

        private static void Header_Click(object s, RoutedEventArgs args)
        {
            // Each click creates a fresh view model and window. Show does not block, so repeated
            // clicks can open several windows at once, and the clicked header is not passed on.
            var viewModel = new FieldPropertiesViewModel();
            viewModel.IsVisible = true;
            viewModel.WindowState = WindowState.Normal;
            viewModel.OnSave += new FieldPropertiesViewModel.SaveDlg(FieldPropertiesViewModel_OnSave);
            var view = new EditItemWindow() { DataContext = viewModel };
            view.Show();
        }

        private static void FieldPropertiesViewModel_OnSave(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            
        }
    }
}
