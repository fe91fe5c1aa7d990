/*
 * Backs a paged, sortable list of product subcategories that can be narrowed to one product
 * category, which the user picks from a searchable dropdown. Typing a category, choosing one,
 * searching, sorting and the add, edit and delete dialogs each end by assigning a SortData to
 * Filter. Except for sorting, that SortData comes from GetSortData. GetTotalCount and GetRecordsBy
 * are the IPageControlContract members: they count matching subcategories and load a page, and the
 * page is written into List instead of being returned. Fields such as _selectedCategory and
 * _searchText are shared by these paths, so every query uses the latest category and search text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BusinessLayer.Interface;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using Aldavel.Model;
using Aldavel.ViewModel;
using Common;

namespace Red_Inventory_Management.ViewModel
{
    public class ProductSubcategoriesViewModel : TableModel<ProductSubCategoryEntity>, IPageControlContract
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// search text
        /// </summary>
        private string _searchText = "";

        /// <summary>
        /// Product category manger instance
        /// </summary>
        private IManageProductCategory _manageProductCategory;

        /// <summary>
        /// Service provider instance of dependency injection
        /// </summary>
        private IServiceProvider _serviceProvider;

        /// <summary>
        /// sub-category manager instance
        /// </summary>
        private IManageProductsSubCategories _manageProductsSubCategories;

        /// <summary>
        /// List of categories
        /// </summary>
        private ObservableCollection<CustomList<string, string>> _categoryList;

        /// <summary>
        /// Category text
        /// </summary>
        private string _categoryText;

        /// <summary>
        /// flag need to confirm our selection of product category selection
        /// </summary>
        private bool _isComingFromCategorySelection;

        /// <summary>
        /// Selected category
        /// </summary>
        private CustomList<string, string> _selectedCategory;

        /// <summary>
        /// Filter 
        /// </summary>
        private object filter;

        /// <summary>
        /// Category label text
        /// </summary>
        private string _categoryLabelText;

        /// <summary>
        /// Constructor of ProductSubcategoriesViewModel
        /// </summary>
        /// <param name="manageProductCategory"></param>
        /// <param name="serviceProvider"></param>
        /// <param name="manageProductsSubCategories"></param>
        public ProductSubcategoriesViewModel(IManageProductCategory manageProductCategory,
                                             IServiceProvider serviceProvider,
                                             IManageProductsSubCategories manageProductsSubCategories)
        {
            ItemName = "Subcategory";
            TableName = "Product Subcategories";
            CatEditCommand = new Red_Inventory_Management.Model.RelayCommand(EditItem);
            CatDeleteCommand = new Red_Inventory_Management.Model.RelayCommand(DeleteItem);
            ShowProductCategory = true;
            CategoryLabelText = "Category";
            _manageProductCategory = manageProductCategory;
            _serviceProvider = serviceProvider;
            // Categories are loaded only when the database file exists, so without it CategoryList
            // stays null until CategoryText is first set. FillCategories depends on
            // _manageProductCategory, which is why that field is assigned before this check.
            if (File.Exists(Path.Combine(CommonInfo.SystemFilePath, CommonInfo.GetDatabaseName() + ".db")))
            {
                FillCategories();
            }

            _manageProductsSubCategories = manageProductsSubCategories;
        }

        /// <summary>
        /// Sort command
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand
        {
            // A new command is built on each read, and the SortData from the view is stored in
            // Filter unchanged, without going through GetSortData.
            get { return new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>((sort) => { Filter = sort; }); }
        }

        /// <summary>
        /// Gets/Sets category list
        /// </summary>
        public ObservableCollection<CustomList<string, string>> CategoryList
        {
            get
            {
                return _categoryList;
            }
            set
            {
                SetProperty(ref _categoryList, value);
            }
        }

        /// <summary>
        /// Gets/Sets category text
        /// </summary>
        public string CategoryText
        {
            get
            {
                return _categoryText;
            }
            set
            {
                // SetProperty raises the change while the value may still be null. The null is
                // then swapped for an empty string directly in the field, with no second
                // notification.
                SetProperty(ref _categoryText, value);
                if (value == null)
                {
                    _categoryText = "";
                }

                // The flag is true only while SelectedCategory's SetProperty runs. Any text change
                // made in response to that notification therefore skips the re-query, and the list
                // the user just picked from is not replaced.
                if (!_isComingFromCategorySelection)
                {
                    FillCategories();
                }
            }
        }

        /// <summary>
        /// Method to filled categories
        /// </summary>
        private void FillCategories()
        {
            if (_categoryList == null)
            {
                _categoryList = new ObservableCollection<CustomList<string, string>>();
            }

            if (_categoryText == null)
            {
                _categoryText = string.Empty;
            }

            // Categories are matched against the typed text on the Category column in ascending
            // order. An empty text passes an empty search string.
            var sortData = new SortData("Category", ListSortDirection.Ascending, _categoryText);

            // The same collection instance is cleared and refilled rather than replaced, so the
            // view picks up the change through the collection's own notifications.
            _categoryList.Clear();
            // The query asks only for records 0 to 10, so a dropdown never holds more than ten
            // categories, even when more of them match.
            foreach (var cat in _manageProductCategory.ListProductCategories(0, 10, sortData))
            {
                _categoryList.Add(new CustomList<string, string>
                {
                    DisplayName = cat.Category,
                    Value = cat.Id
                }
                );
            }
        }

        /// <summary>
        /// Gets/Sets selected category
        /// </summary>
        public CustomList<string, string> SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                // The flag is raised around SetProperty so that CategoryText changes caused by
                // this selection do not call FillCategories.
                _isComingFromCategorySelection = true;
                SetProperty(ref _selectedCategory, value);
                _isComingFromCategorySelection = false;
                // The filter is rebuilt straight away, so the subcategory list follows the new
                // category id.
                RefreshList("");
            }
        }

        /// <summary>
        /// Gets/Sets filter
        /// </summary>
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        /// <summary>
        /// Gets/Sets category label text
        /// </summary>
        public string CategoryLabelText
        {
            get
            {
                return _categoryLabelText;
            }
            set
            {
                SetProperty(ref _categoryLabelText, value);
            }
        }

        /// <summary>
        /// Gets/Sets service
        /// </summary>
        public ProductSubcategoriesViewModel Service { get; set; }

        /// <summary>
        /// Gets/Sets edit command
        /// </summary>
        public ICommand CatEditCommand { get; set; }

        /// <summary>
        /// Gets/Sets delete command
        /// </summary>
        public ICommand CatDeleteCommand { get; set; }

        /// <summary>
        /// Method to delete item
        /// </summary>
        /// <param name="parameter"></param>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    // A row command passes its entity. A null parameter falls back to the current
                    // SelectedItem. If both are null, reading Name throws, and the exception is
                    // only logged by the catch below.
                    SelectedItem = (ProductSubCategoryEntity)parameter;
                }

                var sName = SelectedItem.Name;

                if (MessageBox.Show($"Are you sure you want to delete {sName}?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    log.Debug($"Delete {ItemName} button");

                    // A false result leaves the list as it is and shows the in-use error instead
                    // of refreshing.
                    if (_manageProductsSubCategories.DeleteProductSubCategory(SelectedItem))
                    {
                        // The filter and list are refreshed only after a successful delete, so the
                        // removed row disappears.
                        RefreshList(parameter);
                        RefreshUserControlList();

                        NotificationProvider.Info("Product Subcategory Deleted", $"Category name:{sName}");
                    }
                    else
                    {
                        NotificationProvider.Error("Delete product category error", "This category is set to one or more product");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Method to call edit item
        /// </summary>
        /// <param name="parameter"></param>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (ProductSubCategoryEntity)parameter;
                }

                log.Debug($"Edit {ItemName} button");
                // The dialog edits a copy, so cancelling it leaves the row in the list untouched.
                // The false argument separates edit from NewItem, which passes true.
                var clonedItem = new ProductSubCategoryEntity();
                ///clone item and pass it is good way rather assign parma.
                EntityCloner.CloneProperties(SelectedItem, clonedItem);

                var eventVm = ActivatorUtilities.CreateInstance<EditProductSubcategoryViewModel>(_serviceProvider, clonedItem, false, ItemName);

                eventVm.WindowState = WindowState.Normal;

                var eventWindow = new EditItemWindow()
                {
                    DataContext = eventVm
                };

                CommonAldavel.TopMostWindow(eventWindow);
                // ShowDialog blocks until the window closes, so SaveEdit and Item are read only
                // after the user has finished.
                eventWindow.ShowDialog();

                //refresh list if save happen
                if (eventVm.SaveEdit)
                {
                    clonedItem = eventVm.Item;

                    NotificationProvider.Info("Product Subcategory saved", $"Subcategory name:{clonedItem.Name}");

                    RefreshList(parameter);
                    RefreshUserControlList();

                    // The updated row is selected again by Id from whatever List holds at this
                    // point. If Ids repeat, the last match wins. If none matches, the selection
                    // stays as set above.
                    foreach (var item in List)
                    {
                        if (clonedItem.Id == item.Id)
                        {
                            SelectedItem = item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Method to call new item
        /// </summary>
        /// <param name="parameter"></param>
        protected override void NewItem(object parameter)
        {
            try
            {
                log.Debug($"New {ItemName} button");
                var clonedItem = new ProductSubCategoryEntity();

                // The dialog gets an empty entity and true, which marks a new item rather than an
                // edit.
                var eventVm = ActivatorUtilities.CreateInstance<EditProductSubcategoryViewModel>(_serviceProvider, clonedItem, true, ItemName);

                eventVm.WindowState = WindowState.Normal;

                var eventWindow = new EditItemWindow()
                {
                    DataContext = eventVm
                };

                CommonAldavel.TopMostWindow(eventWindow);
                eventWindow.ShowDialog();

                //refresh list if save happen
                if (eventVm.SaveEdit)
                {
                    clonedItem = eventVm.Item;
                    NotificationProvider.Info("Product Subcategory added", $"Subcategory name:{clonedItem.Name}");
                    RefreshList(parameter);

                    // Reselection runs before RefreshUserControlList here, which is the reverse of
                    // the order in EditItem.
                    foreach (var item in List)
                    {
                        if (clonedItem.Id == item.Id)
                        {
                            SelectedItem = item;
                        }
                    }
                    RefreshUserControlList();
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Method to refresh list
        /// </summary>
        /// <param name="parameter"></param>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug($"Refresh {ItemName} list");
                // Service is pointed at this instance before Filter changes, so anything bound to
                // Service reaches this view model.
                Service = this;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Method to filter item
        /// </summary>
        /// <param name="parameter"></param>
        protected override void FilterItems(object parameter)
        {
            try
            {
                // A null parameter clears the search to null. Any other value is trimmed, so "
                // bolts " becomes "bolts".
                _searchText = parameter == null ? null : parameter.ToString().Trim();
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-FilterItems", ex);
            }
        }

        /// <summary>
        /// Builds the query shared by counting and paging: Name ascending, the current search text,
        /// and the selected category's id, if any.
        /// </summary>
        public SortData GetSortData()
        {
            var objNew = new SortData("Name", ListSortDirection.Ascending, _searchText);

            // We need to get matching category
            if (!string.IsNullOrEmpty(_categoryText) && _selectedCategory == null)
            {
                ProductCategoryEntity productCategory = _manageProductCategory.GetCategoryByName(_categoryText);
                if (productCategory != null)
                {
                    _selectedCategory = new CustomList<string, string>
                    {
                        DisplayName = productCategory?.Category,
                        Value = productCategory?.Id
                    };
                }
            }

            // A null category gives a null CategoryId, which leaves the query without a category
            // id.
            objNew.CategoryId = _selectedCategory?.Value;
            return objNew;
        }

        /// <summary>
        /// Method to get total count
        /// </summary>
        /// <returns>Total count</returns>
        public async Task<int> GetTotalCount()
        {
            try
            {
                // The one-millisecond delay makes the method yield once before it runs the count
                // query synchronously.
                await Task.Delay(1);
                // The count is built from GetSortData, not from a sort the view passed in, so it
                // follows the search text and category rather than the column order. Any failure
                // is logged and counted as 0.
                return _manageProductsSubCategories.GetTotalProductsCategoryCount(GetSortData());
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Method to get product categories
        /// </summary>
        /// <param name="startingIndex">starting index</param>
        /// <param name="numberOfRecords">number of records</param>
        /// <param name="sortData">sortData</param>
        /// <returns>Total count</returns>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object? sortData)
        {
            try
            {
                // The fetched page is assigned to List, which the table displays, and the category
                // id is passed alongside sortData. An empty collection is returned on success and
                // on failure. On failure List keeps its previous rows.
                List = _manageProductsSubCategories.ListProductSubCategories(startingIndex, numberOfRecords, sortData, _selectedCategory?.Value);
                return new List<object>();
            }
            catch (Exception ex)
            {
                log.Error("ProductSubCategoryViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }
    }
}
