/*
 * Backs the product category list and serves as the page contract for its paging control. Refresh,
 * search and sort each end by assigning a new Filter value. GetTotalCount counts the matching
 * categories, and GetRecordsBy loads one page into List. Delete asks for confirmation and
 * refreshes once the store succeeds. New and edit show a modal EditItemWindow whose view model is
 * built from the service provider, then reload the list and reselect the saved row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using BusinessLayer.Interface;
using EntityLayer;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Product category list screen (the main window's Categories menu), on the pattern of the
    /// subcategory list: the paging control pulls rows through GetTotalCount and GetRecordsBy, and
    /// new and edit open EditProductCategoryViewModel in an EditItemWindow.
    /// </summary>
    public class ProductCategoriesViewModel : TableModel<ProductCategoryEntity>, IPageControlContract
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IManageProductCategory _manageProductCategory;
        private readonly IServiceProvider _serviceProvider;
        private string _searchText = "";
        /// <summary>
        /// Holds the sort and search data last set by SortCommand, RefreshList or FilterItems.
        /// </summary>
        private object filter;

        public ProductCategoriesViewModel(IManageProductCategory manageProductCategory, IServiceProvider serviceProvider)
        {
            ItemName = "Category";
            TableName = "Product Categories";
            _manageProductCategory = manageProductCategory;
            _serviceProvider = serviceProvider;
        }

        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand
        {
            // A new command is built on every read, and it stores the SortData the view passes as
            // the new Filter.
            get { return new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>((sort) => { Filter = sort; }); }
        }

        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        /// <summary>
        /// A plain property with no change notification; RefreshList points it at this instance.
        /// </summary>
        public ProductCategoriesViewModel Service { get; set; }

        protected override void DeleteItem(object parameter)
        {
            try
            {
                // A row passed as the parameter becomes SelectedItem. With no parameter the
                // current selection is deleted, and a null selection ends in the catch.
                if (parameter != null)
                {
                    SelectedItem = (ProductCategoryEntity)parameter;
                }
                var name = SelectedItem.Category;
                if (MessageBox.Show($"Are you sure you want to delete {name}?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // A false result from the store is reported as the category still being used
                    // by a product.
                    if (_manageProductCategory.DeleteProductCategory(SelectedItem))
                    {
                        RefreshList(parameter);
                        RefreshUserControlList();
                        NotificationProvider.Info("Product Category Deleted", $"Category name:{name}");
                    }
                    else
                    {
                        NotificationProvider.Error("Delete product category error", "This category is set to one or more product");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductCategoriesViewModel-DeleteItem", ex);
            }
        }

        protected override void EditItem(object parameter)
        {
            if (parameter != null)
            {
                SelectedItem = (ProductCategoryEntity)parameter;
            }
            // The dialog changes clonedItem, a new entity handed to EntityCloner with the selected
            // row, not the row object held in List.
            var clonedItem = new ProductCategoryEntity();
            EntityCloner.CloneProperties(SelectedItem, clonedItem);
            OpenEditWindow(clonedItem, false, "Product Category saved");
        }

        protected override void NewItem(object parameter)
        {
            OpenEditWindow(new ProductCategoryEntity(), true, "Product Category added");
        }

        /// <summary>
        /// On a save the list is reloaded and the saved row selected again by Id.
        /// </summary>
        private void OpenEditWindow(ProductCategoryEntity item, bool newRecord, string caption)
        {
            try
            {
                // ActivatorUtilities takes item, newRecord and ItemName as the given arguments and
                // gets IManageProductCategory from the service provider.
                var eventVm = ActivatorUtilities.CreateInstance<EditProductCategoryViewModel>(_serviceProvider, item, newRecord, ItemName);
                eventVm.WindowState = WindowState.Normal;
                var eventWindow = new EditItemWindow() { DataContext = eventVm };
                CommonAldavel.TopMostWindow(eventWindow);
                // ShowDialog blocks until the window closes, and SaveEdit then decides whether the
                // reload and reselection run.
                eventWindow.ShowDialog();
                if (eventVm.SaveEdit)
                {
                    NotificationProvider.Info(caption, $"Category name:{eventVm.Item.Category}");
                    RefreshList(null);
                    RefreshUserControlList();
                    // Rows are matched by Id; with no match the selection is left as it was.
                    foreach (var row in List)
                    {
                        if (eventVm.Item.Id == row.Id)
                        {
                            SelectedItem = row;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductCategoriesViewModel-OpenEditWindow", ex);
            }
        }

        protected override void RefreshList(object parameter)
        {
            Service = this;
            Filter = GetSortData();
        }

        protected override void FilterItems(object parameter)
        {
            // A null parameter sets the search to null; other text is trimmed, so " tea " searches
            // for "tea".
            _searchText = parameter == null ? null : parameter.ToString().Trim();
            Filter = GetSortData();
        }

        public SortData GetSortData()
        {
            // Always sorts by Category ascending; only the search text varies.
            return new SortData("Category", ListSortDirection.Ascending, _searchText);
        }

        public async Task<int> GetTotalCount()
        {
            try
            {
                // Awaiting a 1 ms delay makes the method hand an unfinished task back to its
                // caller before the store is queried.
                await Task.Delay(1);
                // The count uses this view model's own sort data, not the filter the paging
                // control passes to GetRecordsBy.
                return _manageProductCategory.GetTotalProductsCategoryCount(GetSortData());
            }
            catch (Exception ex)
            {
                log.Error("ProductCategoriesViewModel-GetTotalCount", ex);
                // A failed count gives 0, which the paging control shows as one page.
                return 0;
            }
        }

        /// <summary>
        /// Rows reach the view through the List property; the returned collection is empty, as in
        /// the other list screens.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object? sortData)
        {
            try
            {
                // The sort data passed in goes straight to the store; on an exception List keeps
                // its previous rows.
                List = _manageProductCategory.ListProductCategories(startingIndex, numberOfRecords, sortData);
            }
            catch (Exception ex)
            {
                log.Error("ProductCategoriesViewModel-GetRecordsBy", ex);
            }
            // As a result, the paging control's ItemsSource is empty after every load.
            return new List<object>();
        }
    }
}
