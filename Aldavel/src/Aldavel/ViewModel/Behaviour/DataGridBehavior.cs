/*
 * Saves and restores the order, width and header text of DataGrid columns through an
 * EditTransactionViewModel. Setting the attached PersistColumnSettings flag to true subscribes the
 * grid's events. On Loaded, the view model's load command runs and every stored ColumnSetting is
 * matched to a column and applied; if nothing is stored yet, the current columns are snapshotted
 * and saved instead. Each ColumnReordered event snapshots every column again and runs the save
 * command. The view model owns the ColumnSettings list that these methods clear and refill, and it
 * also holds both commands.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aldavel.ViewModel.Tables;
using System.Windows.Controls;
using Red_Inventory_Management.ViewModel;
using Aldavel.Model;

namespace Aldavel.ViewModel.Behaviour
{
    public static class DataGridBehavior
    {
        /// <summary>
        /// Logger shared by the class; caught exceptions are written to it as stack traces only.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Persist Column Settings

        /// <summary>
        /// Persists column settings for the supplied DataGrid.
        /// </summary>
        public static readonly DependencyProperty PersistColumnSettingsProperty =
            DependencyProperty.RegisterAttached("PersistColumnSettings", typeof(bool), typeof(DataGridBehavior), new PropertyMetadata(false, OnPersistColumnSettingsChanged));

        public static bool GetPersistColumnSettings(DependencyObject obj)
        {
            return (bool)obj.GetValue(PersistColumnSettingsProperty);
        }

        public static void SetPersistColumnSettings(DependencyObject obj, bool value)
        {
            obj.SetValue(PersistColumnSettingsProperty, value);
        }

        /// <summary>
        /// Only a DataGrid reacts. True attaches the handlers below; false detaches Loaded and
        /// ColumnReordered.
        /// </summary>
        private static void OnPersistColumnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null) return;
            if ((bool)e.NewValue)
            {
                dataGrid.Loaded += DataGrid_Loaded;
                dataGrid.DataContextChanged+=DataGrid_DataContextChanged;
                dataGrid.ManipulationCompleted+=DataGrid_ManipulationCompleted;
                dataGrid.ColumnReordered+=DataGrid_ColumnReordered;
            }
            else
            {
                dataGrid.Loaded -= DataGrid_Loaded;
                dataGrid.ColumnReordered-=DataGrid_ColumnReordered;
            }
        }

        private static void DataGrid_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            var datagrid = sender as DataGrid;
            if (datagrid == null)
                return;
            var viewModel = datagrid.DataContext as EditTransactionViewModel;

        }

        private static void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var datagrid = sender as DataGrid;
            if (datagrid == null)
                return;
            var viewModel = datagrid.DataContext as EditTransactionViewModel;
            
        }

        private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid == null)
                    return;
                var viewModel = dataGrid.DataContext as EditTransactionViewModel;
                // The load command runs first so ColumnSettings is filled before it is read. With
                // no EditTransactionViewModel as DataContext, viewModel is null, the check below
                // fails and SaveSetting returns at once.
                viewModel?.LoadColumnSettingsCommand.Execute(null);
                if (viewModel?.ColumnSettings != null && viewModel?.ColumnSettings.Count > 0)
                {
                    foreach (var setting in viewModel.ColumnSettings)
                    {
                        // Three lookups, in order: header text equal to OrigianalName, then
                        // SortMemberPath equal to OrigianalName, then header text equal to the
                        // stored Name. Example: a column saved with Name "Quantity" and
                        // OrigianalName "Qty" (its SortMemberPath) is found by the second lookup.
                        // A setting that matches no column is skipped.
                        var matchingColumn = dataGrid.Columns.FirstOrDefault(c => c.Header != null && c.Header.ToString() == setting.OrigianalName);
                        if (matchingColumn == null)
                            matchingColumn = dataGrid.Columns.FirstOrDefault(c => c.SortMemberPath != null && c.SortMemberPath.ToString() == setting.OrigianalName);
                        if (matchingColumn == null)
                            matchingColumn = dataGrid.Columns.FirstOrDefault(c => c.Header != null && c.Header.ToString() == setting.Name);
                        if (matchingColumn != null)
                        {
                            matchingColumn.DisplayIndex = setting.DisplayIndex;
                            matchingColumn.Width = new DataGridLength(setting.Width, setting.WidthUnitType);
                            // An empty Name falls back to OrigianalName. SortMemberPath is set to
                            // OrigianalName so the second lookup still finds this column on later
                            // loads, even after its header text changes.
                            matchingColumn.Header = !string.IsNullOrEmpty(setting.Name) ? setting.Name : setting.OrigianalName;
                            matchingColumn.SortMemberPath = setting.OrigianalName;
                        }
                    }
                }
                else
                {
                    // Nothing is stored yet, so the grid's current layout becomes the first saved
                    // set.
                    SaveSetting(dataGrid, viewModel);

                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside SaveSetting, is only logged, so loading the
                // grid goes on. Settings applied before the failure stay applied.
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds ColumnSettings from scratch, one entry per column in Columns order, then saves.
        /// Every column needs a non-null Header because Header.ToString() is called on each. Width
        /// is kept as value plus unit type, so a star width of 2 is stored as 2 and Star and
        /// restored by DataGridLength(setting.Width, setting.WidthUnitType).
        /// </summary>
        private static void SaveSetting(DataGrid dataGrid, EditTransactionViewModel viewModel)
        {
            if (viewModel == null)
                return;
            viewModel.ColumnSettings.Clear();
            foreach (DataGridColumn dataGridColumn in dataGrid.Columns)
            {
                viewModel.ColumnSettings.Add(new ColumnSetting
                {
                    Name = dataGridColumn.Header.ToString(),
                    OrigianalName = string.IsNullOrEmpty(dataGridColumn.SortMemberPath) ? dataGridColumn.Header.ToString() : dataGridColumn.SortMemberPath,
                    DisplayIndex = dataGridColumn.DisplayIndex,
                    Width = dataGridColumn.Width.Value,
                    WidthUnitType = dataGridColumn.Width.UnitType,
                    Visibility = dataGridColumn.Visibility
                });
            }
            viewModel.SaveColumnSettingsCommand.Execute(null);
        }

        /// <summary>
        /// A reorder snapshots every column, not only the moved one, so stored DisplayIndex values
        /// stay a consistent set. OrigianalName falls back to the header text when SortMemberPath
        /// is empty, as in SaveSetting.
        /// </summary>
        private static void DataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid == null)
                    return;

                var viewModel = dataGrid.DataContext as EditTransactionViewModel;
                if (viewModel == null)
                    return;
                // Clearing first keeps exactly one entry per column; without it, each reorder
                // would append a full duplicate set.
                viewModel.ColumnSettings.Clear();

                foreach (DataGridColumn dataGridColumn in dataGrid.Columns)
                {
                    viewModel.ColumnSettings.Add(new ColumnSetting
                    {
                        Name = dataGridColumn.Header.ToString(),
                        OrigianalName = string.IsNullOrEmpty(dataGridColumn.SortMemberPath) ? dataGridColumn.Header.ToString() : dataGridColumn.SortMemberPath,
                        DisplayIndex = dataGridColumn.DisplayIndex,
                        Width = dataGridColumn.Width.Value,
                        WidthUnitType = dataGridColumn.Width.UnitType,
                        Visibility = dataGridColumn.Visibility
                    });
                }
                viewModel.SaveColumnSettingsCommand.Execute(null);
            }
            catch (Exception ex)
            {
                // Errors are logged and dropped, so a failed save leaves the grid as the user
                // arranged it.
                log.Error(ex.StackTrace);
            }
        }

        #endregion
    }
}
