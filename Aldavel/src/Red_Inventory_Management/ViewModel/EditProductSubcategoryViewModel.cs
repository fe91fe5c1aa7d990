/*
 * Creates or edits a product subcategory in a WPF dialog, letting the user pick or type its parent
 * category. The constructor loads the first 20 categories. For an existing item it then sets
 * CategoryText from the stored category id, and that setter refills Categories with matches for
 * the name. Save turns the typed text into a category, creating one with a new GUID when no
 * category has that name. It then stores the category id on the item and inserts or modifies the
 * subcategory. Close asks for confirmation only while the public _isEdited flag is true.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using PagingControlProject;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Aldavel.Model;
using Common;
using System.Diagnostics;

namespace Red_Inventory_Management.ViewModel
{
    public class EditProductSubcategoryViewModel : EditItemModel<ProductSubCategoryEntity>
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IManageProductCategory _manageProductCategory;
        private IServiceProvider _serviceProvider;

        private IManageProductsSubCategories _manageProductsSubCategories;
        private CustomList<string, string> _selectedCategory;

        /// <summary>
        /// When true, Close shows an exit-without-save prompt instead of closing straight away.
        /// </summary>
        public bool _isEdited = false;

        private string _categoryText;
        public string CategoryLabelText { get; set; } = "Category";

        public EditProductSubcategoryViewModel(IServiceProvider serviceProvider, ProductSubCategoryEntity item, bool newRecord, string itemName, IManageProductCategory manageProductCategory, IManageProductsSubCategories manageProductsSubCategories)
            : base(item, newRecord, itemName)
        {
            // The settings button is hidden, and OpenSetting just returns true without doing
            // anything.
            SettingVisibility = System.Windows.Visibility.Collapsed;

            _manageProductCategory = manageProductCategory;
            _serviceProvider = serviceProvider;
            _manageProductsSubCategories = manageProductsSubCategories;
            // Order matters: OnEdit may set CategoryText, whose setter clears Categories and
            // refills it, so the list loaded here is replaced for existing items.
            FillCategories("");
            OnEdit();
        }

        private void OnEdit()
        {
            // A null or empty Id marks a new record, so no category lookup is made and
            // CategoryText stays unset.
            if (!string.IsNullOrEmpty(Item.Id))
            {
                var category = _manageProductCategory.GetCategoryById(Item.CategoryId);
                // Assigning through the property rather than the field runs the setter, which
                // refreshes Categories with matches for this name.
                CategoryText = category.Category;
            }
        }
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        public ObservableCollection<CustomList<string, string>> Categories { get; set; }

        public CustomList<string, string> SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                SetProperty(ref _selectedCategory, value, nameof(SelectedCategory));
            }
        }
        private void FillCategories(string searchtext)
        {
            try
            {
                SortData sortData = new SortData("Category", ListSortDirection.Ascending, searchtext);
                // A null search text is turned into an empty string before the query.
                sortData.SearchText = (searchtext == null) ? string.Empty : searchtext;
                if (Categories == null)
                {
                    Categories = new ObservableCollection<CustomList<string, string>>();
                }
                Categories.Clear();
                // Only the first page is requested: offset 0, at most 20 entries, sorted ascending
                // by Category.
                var productscategories = _manageProductCategory.ListProductCategories(0, 20, sortData);
                foreach (ProductCategoryEntity category in productscategories)
                {
                    Categories.Add(new CustomList<string, string>() { DisplayName = category.Category, Value = category.Id });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so Categories may stay empty or partly filled.
                log.Error("ProductsViewModel-FillCategories", ex);
            }
        }

        void SetIsEditedValue(bool value)
        {
            _isEdited = value;
        }


        protected override bool Close(object parameter)
        {
            if (_isEdited)
            {
                if (System.Windows.MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION,
                            System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    return CloseFinally(parameter);
                }
            }
            else
            {
                return CloseFinally(parameter);
            }
            // Reached only when edits exist and the user answers No, leaving the window open.
            return false;
        }

        bool CloseFinally(object parameter)
        {
            // A Window parameter is closed directly and a null parameter raises CloseWindowFlag.
            // Any other object closes nothing, yet true is still returned.
            if (parameter != null)
            {
                if (parameter is System.Windows.Window)
                {
                    System.Windows.Window window = (System.Windows.Window)parameter;
                    window.Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }

        public string CategoryText
        {
            get
            {

                return _categoryText;
            }
            set
            {
                SetProperty(ref _categoryText, value, nameof(CategoryText));
                // Each typed change re-queries the list, limited here to 10 matches rather than
                // the 20 loaded by FillCategories, and without FillCategories' error handling.
                SortData sortData = new SortData("Category", ListSortDirection.Ascending, _categoryText);
                if (Categories == null)
                {
                    Categories = new ObservableCollection<CustomList<string, string>>();
                }
                Categories.Clear();
                var productscategories = _manageProductCategory.ListProductCategories(0, 10, sortData);
                foreach (ProductCategoryEntity category in productscategories)
                {
                    Categories.Add(new CustomList<string, string>() { DisplayName = category.Category, Value = category.Id });
                }
            }
        }

        protected override bool Save(object parameter)
        {
            log.Debug("Save " + ItemName);

            // An exact lookup by the typed name takes priority and replaces any category picked
            // from the list.
            var item = _manageProductCategory.GetCategoryByName(_categoryText);
            if (item != null)
            {
                _selectedCategory = new CustomList<string, string>() { DisplayName = item.Category, Value = item.Id };
            }
            // Nothing was picked and no name was typed, so saving is refused.
            if (_selectedCategory == null && string.IsNullOrEmpty(_categoryText))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please select category first.");
                return false;
            }
            // Text that matches no category creates one. For example, typing Tools with no
            // existing Tools category adds a category with Id set to a new GUID.
            if (_selectedCategory == null && !string.IsNullOrEmpty(_categoryText))
            {

                ProductCategoryEntity productCategoryEntity = _manageProductCategory.GetCategoryByName(_categoryText);
                if (productCategoryEntity != null)
                {
                    _selectedCategory = new CustomList<string, string>() { DisplayName = productCategoryEntity.Category, Value = productCategoryEntity.Id };
                }
                else
                {
                    var categoryId = Guid.NewGuid().ToString();
                    _manageProductCategory.NewProductCategory(new ProductCategoryEntity()
                    {
                        Category = _categoryText, Id = categoryId
                    });
                    _selectedCategory = new CustomList<string, string>() { DisplayName = _categoryText, Value = categoryId };
                }
            }

            // This handles a picked category whose name differs from the text, compared
            // case-insensitively. For example, Paint picked while Tools is typed resolves to Tools
            // and creates it if needed. Empty text keeps the pick.
            if (_selectedCategory.DisplayName.ToLower() != _categoryText.ToLower())
            {
                ProductCategoryEntity productCategoryEntity = _manageProductCategory.GetCategoryByName(_categoryText);
                if (productCategoryEntity != null)
                {
                    _selectedCategory = new CustomList<string, string>() { DisplayName = productCategoryEntity.Category, Value = productCategoryEntity.Id };
                }
                else if (!string.IsNullOrEmpty(_categoryText))
                {
                    var categoryId = Guid.NewGuid().ToString();
                    _manageProductCategory.NewProductCategory(new ProductCategoryEntity()
                    {
                        Category = _categoryText, Id = categoryId
                    });
                    _selectedCategory = new CustomList<string, string>() { DisplayName = _categoryText, Value = categoryId };
                }
            }

            // The category id is assigned before the name check below, so a category created above
            // stays even when the save is then rejected.
            Item.CategoryId = _selectedCategory.Value;

            bool saveResult = false;
            // The subcategory name is required; a blank or whitespace-only name leaves saveResult
            // false.
            if (string.IsNullOrWhiteSpace(Item.Name))
            {
                NotificationProvider.Error(((NewRecord) ? "New" : "Edit") + " product category error", "Please fill the category field.");
            }
            else
            {
                // NewRecord chooses insert versus modify on the subcategory manager.
                if (NewRecord)
                    saveResult = _manageProductsSubCategories.NewProductSubCategory(Item);
                else
                    saveResult = _manageProductsSubCategories.ModifyProductSubCategory(Item);
                // Any false result from the manager is reported as a duplicate subcategory name.
                if (!saveResult)
                    NotificationProvider.Error(((NewRecord) ? "New" : "Edit") + " product category error", "Subcategory name already exist.");
            }
            return saveResult;
        }

    }
}
