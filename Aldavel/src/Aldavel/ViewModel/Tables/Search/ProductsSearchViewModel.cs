/*
 * Backs a WPF product-picker window. It loads products a page at a time from the business-layer
 * services and filters them by search text, category and subcategory. It stores the chosen
 * product, batch number or product codes in public properties and then ends the dialog with a true
 * result. Most filter changes end in RefreshList or a direct Filter assignment; the Filter setter
 * calls GetRecordsBy, which picks a product or batch query from the visibility flags, keeps
 * checked rows on top and, on a first-page load, replaces ProductBatchNumberList. Choosing a row
 * runs SendSelectedItem, which may open a modal batch-number or product-code search before
 * CloseWindow finishes. ReadVisibility must run before the first refresh, because the flags it
 * reads decide which query GetRecordsBy uses.
 */
using Aldavel.Model;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using Red_Inventory_Management.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Aldavel.Views.Tables.Edit;
using CommonLib;
using BusinessLayer.Interface;
using BusinessLayer;
using Aldavel.Service;

namespace Aldavel.ViewModel.Tables.Search
{
    /// <summary>
    /// Derives from the generic search model over batch-number rows. List, SelectedItem,
    /// SelectedItems, CloseCommand and the keyboard handlers overridden below come from that base
    /// class.
    /// </summary>
    public class ProductsSearchViewModel : Red_Inventory_Management.Model.SearchModel<ProductBatchNumberListEntity>
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region EventHandler

        /// <summary>
        /// Setting Filter always reloads the first page. The setter stores the value and then calls
        /// GetRecordsBy from index 0 for 20 rows, even when SetProperty sees no change. RefreshList
        /// and FilterItems therefore trigger a load simply by assigning it.
        /// </summary>
        public object Filter
        {
            get => filter;
            set
            {
                SetProperty(ref filter, value);
                GetRecordsBy(0, numberOfItemsLoaded, Filter, "");
            }
        }

        /// <summary>
        /// The starting sort is by Name, ascending, with no search text. PerformSearchAsync reads
        /// this field directly instead of building a new SortData.
        /// </summary>
        object filter = new SortData("Name", ListSortDirection.Ascending, null);

        #region BatchNumber

        /// <summary>
        /// Page size for product and batch queries, for the batch count in SendSelectedItem and for
        /// the category list in FillCategories. Example: the third page starts at index 40.
        /// </summary>
        private const int numberOfItemsLoaded = 20;

        private DispatcherTimer _debounceTimer;

        /// <summary>
        /// Restarts an 800 ms DispatcherTimer, which is created on first use and reused after that.
        /// Each tick stops the timer and reloads the first page through PerformSearchAsync. A
        /// DispatcherTimer ticks on the dispatcher thread, so this reload runs on the UI thread,
        /// unlike the System.Threading.Timer behind SearchText.
        /// </summary>
        private void StartDebounceSearch()
        {
            _debounceTimer?.Stop();

            if (_debounceTimer == null)
            {
                _debounceTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(800)
                };
            }

            _debounceTimer.Tick += async (s, e) =>
            {
                _debounceTimer.Stop();
                await PerformSearchAsync();
            };

            _debounceTimer.Start();
        }

        /// <summary>
        /// Reloads the first 20 rows with the filter field as it stands. GetRecordsBy runs
        /// synchronously, so the returned task is already complete when this method returns.
        /// </summary>
        private async Task PerformSearchAsync()
        {
            GetRecordsBy(0, numberOfItemsLoaded, filter, "");
        }

        /// <summary>
        /// Typed subcategory name. GetRecordsBy looks it up by name to get the subcategory id it
        /// filters by.
        /// </summary>
        public string _subcategoryText;
        /// <summary>
        /// Set only while FillSubCategoryList clears SelectedCategory, so that the call back into
        /// FillSubCategoryList through the setter returns at once.
        /// </summary>
        private bool _isClearingCategory;
        private CustomList<string, string> _selectedCategory;
        /// <summary>
        /// Each change refills the subcategory suggestions, using the typed text as the search
        /// term, and then reloads the first page of products.
        /// </summary>
        public string SubcategoryText
        {
            get => _subcategoryText;
            set
            {
                SetProperty(ref _subcategoryText, value);
                FillSubCategoryList(_subcategoryText, false);
                RefreshList("");
            }
        }

        /// <summary>
        /// Category suggestions, refilled by CategoryText and FillCategories. Each entry pairs the
        /// category name with its id.
        /// </summary>
        public ObservableCollection<CustomList<string, string>> Categories { get; set; }
        /// <summary>
        /// The inequality check stops repeated refreshes when the same item is set again. SetProperty
        /// assigns the field and raises the change notification.
        /// </summary>
        public CustomList<string, string> SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                if (_selectedCategory != value)
                {
                    SetProperty(ref _selectedCategory, value);
                    FillSubCategoryList(SubcategoryText, true);
                    RefreshList("");
                }
            }
        }
        public string _categoryLabelText;
        public string CategoryLabelText
        {
            get => _categoryLabelText;
            set
            {
                SetProperty(ref _categoryLabelText, value);
            }
        }

        public string _subCategoryLabelText;
        public string SubCategoryLabelText
        {
            get => _subCategoryLabelText;
            set
            {
                SetProperty(ref _subCategoryLabelText, value);
            }
        }

        /// <summary>
        /// Rebuilds SubCategories for the current category. When nothing is selected, it looks up
        /// _categoryText by name and writes the match straight into the field. That bypasses the
        /// setter, so no refresh and no re-entry happen. With neither a selection nor text, or with
        /// a name that has no match, the list is left as it was. The query asks for the first 10
        /// subcategories of the category whose name matches searchText, sorted by name.
        /// </summary>
        private void FillSubCategoryList(string searchText, bool isCompleteName)
        {
            // Returning here stops the nested call made while SelectedCategory is being cleared at
            // the end of this method.
            if (_isClearingCategory)
                return;
            SortData sortData;
            if (_selectedCategory == null && !string.IsNullOrEmpty(_categoryText))
            {
                var category = _manageProductCategory.GetCategoryByName(_categoryText);
                if (category != null)
                {
                    _selectedCategory = new CustomList<string, string>() { DisplayName = category.Category, Value = category.Id };
                }
                else
                {
                    return;
                }
            }
            else if (_selectedCategory == null && string.IsNullOrEmpty(_categoryText))
            {
                return;
            }
            sortData = new SortData("Name", ListSortDirection.Ascending, searchText);

            // The collection is created once and then cleared instead of replaced, so the bound
            // control keeps the same instance.
            if (SubCategories == null)
                SubCategories = new ObservableCollection<CustomList<string, string>>();
            SubCategories.Clear();
            // The name check in the loop below adds each display name only once. Example: a result
            // of Tablets, Syrup, Tablets yields two entries.
            var subcategories = _manageProductsSubCategories.ListProductCategoriesByCategoryId(_selectedCategory.Value, 0, 10, sortData).Distinct();
            foreach (var productCategory in subcategories)
            {
                if (!(from x in SubCategories select x.DisplayName).Contains(productCategory.Name))
                    SubCategories.Add(new CustomList<string, string>
                    {
                        DisplayName = productCategory.Name,
                        Value = productCategory.Id
                    });
            }

            // A single match is selected automatically. Through the SelectedSubCategory setter,
            // that also refreshes the product list.
            if (SubCategories.Count == 1)
            {
                SelectedSubCategory = SubCategories.FirstOrDefault();
            }

            // When the query returns no subcategories, the category selection is cleared. This
            // re-enters this method through the SelectedCategory setter, which then returns early.
            if (subcategories.Count() == 0)
            {
                _isClearingCategory = true;
                try
                {
                    SelectedCategory = null;
                }
                finally
                {
                    _isClearingCategory = false;
                }
            }
        }

        public ObservableCollection<CustomList<string, string>> SubCategories
        {
            get => _subCategories;
            set
            {
                SetProperty(ref _subCategories, value);
            }
        }

        /// <summary>
        /// The inequality check stops a repeated set of the same item from reloading. GetRecordsBy
        /// only tests whether this is null; the subcategory id it filters by comes from
        /// _subcategoryText.
        /// </summary>
        public CustomList<string, string> SelectedSubCategory
        {
            get => _selectedSubCategory;
            set
            {
                if (_selectedSubCategory != value)
                {
                    SetProperty(ref _selectedSubCategory, value);
                    RefreshList("");
                }
            }
        }

        /// <summary>
        /// Reloads the first page with the current search text.
        /// </summary>
        private void FilterList()
        {
            RefreshList("");
        }

        private ObservableCollection<CustomList<string, string>> _subCategories;
        private CustomList<string, string> _selectedSubCategory;

        #endregion

        #region SwitchView

        /// <summary>
        /// Used by ReadVisibility for the settings file name, the node name and the attribute
        /// reads.
        /// </summary>
        private ICommonFuncDI _commonFuncDI;
        private IManagePartners? _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts? _manageProducts;
        private IManageTransactions? _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageBatchNumbers _manageBatchNumbers;

        /// <summary>
        /// Points back to this instance; it is set again on every RefreshList.
        /// </summary>
        public ProductsSearchViewModel Service { get; set; }
        /// <summary>
        /// Transaction type passed to the product-code search when a product has more than one
        /// code.
        /// </summary>
        private TransactionType _transactionTypes;
        /// <summary>
        /// Count of pages loaded so far. Every first-page load in GetRecordsBy resets it to 1, and
        /// LoadMoreAsync fetches from _page times 20.
        /// </summary>
        private int _page = 1;
        /// <summary>
        /// Checked by LoadMoreAsync and by the CanExecute of LoadMoreCommand.
        /// </summary>
        private bool _hasMore = true;
        public TransactionType TransactionTypes
        {
            get
            {
                return _transactionTypes;
            }
            set
            {
                _transactionTypes = value;
            }
        }

        private IManageProductCategory _manageProductCategory;

        private IManageProductsSubCategories _manageProductsSubCategories;
        private IManageProductCodes _manageProductCodes;
        private readonly IServiceProvider _serviceProvider;


        /// <summary>
        /// The field initializer runs before the constructor body. The main constructor therefore
        /// uses this new CommonFuncDI instance, not an injected one.
        /// </summary>
        private ICommonFuncDI commonFuncDI = new CommonFuncDI();
        /// <summary>
        /// Main constructor, built through dependency injection. The order matters: ReadVisibility
        /// sets ShowRemainingQuantity and ShowProductCategory, which RefreshList and the category
        /// fill then read. Any exception in the body is logged, and the view model is left set up
        /// only up to the failing step.
        /// </summary>
        public ProductsSearchViewModel(IManagePartners? managePartner, IManageCompanyInformation manageCompanyInformation,
            IManageProducts? manageProducts, IManageTransactions? manageTransactions
            , IManageLogin manageLogin,
            IManageBatchNumbers manageBatchNumbers, IManageProductCategory manageProductCategory, IServiceProvider serviceProvider, IManageProductsSubCategories manageProductsSubCategories, IManageProductCodes manageProductCodes)
        {
            try
            {
                _commonFuncDI = commonFuncDI;

                ItemName = "product";
                TableName = "Products";
                Title = "Product Search";
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                _alreadySelectedItems = new List<ProductBatchNumberListEntity>();
                _serviceProvider = serviceProvider;
                _manageBatchNumbers = manageBatchNumbers;
                _manageProductCategory = manageProductCategory;
                _manageProductsSubCategories = manageProductsSubCategories;
                _manageProductCodes = manageProductCodes;
                // 180 when the configured store type equals the Medical_Store description; 0
                // otherwise.
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                ReadVisibility();
                // Loads the first page. A null parameter takes the same path as an empty string
                // inside RefreshList.
                RefreshList(null);
                if (ShowProductCategory)
                {
                    // _categoryText is still null at this point. FillCategories therefore lists
                    // the first 20 categories and preselects "General" if one exists.
                    FillCategories(_categoryText);
                }

                ScreenName = $"Use Esc To Close, F2 To Add New.Use Arrow to Move/Enter To Select, F3 To Edit.";
                CategoryLabelText = "Category";
                SubCategoryLabelText = "Subcategory";

                // Clearing the selection here drops any "General" preselection. If a category was
                // set, the setter reloads the list again, and FillSubCategoryList returns early
                // because no category text exists.
                SelectedCategory = null;
                SelectedSubCategory = null;
                _manageLogin = manageLogin;

                // The command is disabled while a page loads or when _hasMore is false, matching
                // the guard inside LoadMoreAsync.
                LoadMoreCommand = new RelayCommand(
            async _ => await LoadMoreAsync(),
            _ => !_isLoading && _hasMore);
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
            }
        }
        private const int PageSize = 20;
        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                SetProperty(ref _isLoading, value);
            }
        }
        /// <summary>
        /// Appends the next page to ProductBatchNumberList. GetRecordsBy fetches from _page times
        /// 20; because that start is not 0, it fills List but leaves the bound collection alone.
        /// This method then adds the rows whose ProductId is not already shown. Example: with _page
        /// at 1, it asks for rows 20 to 39 and sets _page to 2, so the next call starts at 40. A
        /// row sharing a ProductId with a shown row, such as another batch of the same product, is
        /// not added.
        /// </summary>
        public async Task LoadMoreAsync()
        {
            if (IsLoading || !_hasMore)
                return;

            IsLoading = true;
            GetRecordsBy(_page * numberOfItemsLoaded, numberOfItemsLoaded, GetSortData(), "");
            // When nothing is loaded yet, the fetched page becomes the collection as it is.
            if (ProductBatchNumberList == null)
            {
                ProductBatchNumberList = CommonFunc.ConvertListToObservableCollection(List);
            }
            else
            {
                foreach (var item in List)
                {
                    if (!ProductBatchNumberList.Any(x => x.ProductId == item.ProductId))
                    {
                        ProductBatchNumberList.Add(item);
                    }
                }
            }
            _page++;
            IsLoading = false;
        }

        private string _categoryText;
        /// <summary>
        /// Each change stores the typed text and refills Categories with the first 10 names
        /// matching it. A single match is selected, which fills subcategories and reloads. The list
        /// is then reloaded again, so GetRecordsBy, which resolves the category from this text,
        /// sees the new name.
        /// </summary>
        public string CategoryText
        {
            get { return _categoryText; }
            set
            {
                SetProperty(ref _categoryText, value);
                SortData sortData = new SortData("Category", ListSortDirection.Ascending, _categoryText);
                if (Categories == null)
                    Categories = new ObservableCollection<CustomList<string, string>>();
                Categories.Clear();
                var categoreies = _manageProductCategory.ListProductCategories(0, 10, sortData);
                foreach (var productCategory in categoreies)
                {
                    Categories.Add(new CustomList<string, string>
                    {
                        DisplayName = productCategory.Category,
                        Value = productCategory.Id
                    });
                }
                if (Categories.Count == 1)
                {
                    SelectedCategory = Categories.FirstOrDefault();
                }
                RefreshList("");
            }
        }

        /// <summary>
        /// Fills Categories with up to 20 entries matching searchText, then selects the entry named
        /// "General". When no entry has that name, SelectedCategory becomes null. Errors are
        /// logged, not thrown.
        /// </summary>
        private void FillCategories(string searchText)
        {
            try
            {
                SortData sortData = new SortData("Category", ListSortDirection.Ascending, searchText);
                // The constructors pass null, so the search text is normalised to an empty string
                // here.
                sortData.SearchText = searchText ?? string.Empty;
                if (Categories == null)
                    Categories = new ObservableCollection<CustomList<string, string>>();
                Categories.Clear();
                var categories = _manageProductCategory.ListProductCategories(0, numberOfItemsLoaded, sortData);
                foreach (var productCategory in categories)
                {
                    Categories.Add(new CustomList<string, string>
                    {
                        DisplayName = productCategory.Category,
                        Value = productCategory.Id
                    });
                }
                SelectedCategory = Categories.Where(x => x.DisplayName == "General").FirstOrDefault();
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-FillCategories", ex);
            }
        }
        /// <summary>
        /// Set in both constructors: 180 for a medical store, 0 otherwise.
        /// </summary>
        private int _showColumnForMedicalOnly;
        public int ShowColumnForMedicalOnly
        {
            get
            {
                return _showColumnForMedicalOnly;
            }
            set
            {
                SetProperty(ref _showColumnForMedicalOnly, value);
            }
        }
        private ICommand _goTo2;
        private ICommand _goTo3;
        public event EventHandler<Model.EventArgs<string>> ViewChanged;

        /// <summary>
        /// Set only by the lighter constructor, from its page index argument.
        /// </summary>
        public string PageId { get; set; }

        public string Title { get; set; }


        /// <summary>
        /// Lighter constructor that takes a page index. It sets only the services passed to it and
        /// otherwise follows the same start-up order as the main constructor: settings, first-page
        /// load, optional category fill, then cleared selections.
        /// </summary>
        public ProductsSearchViewModel(IManagePartners? managePartner, IManageCompanyInformation manageCompanyInformation,
            IManageProducts? manageProducts, IManageTransactions? manageTransactions
            , ICommonFuncDI commonFuncDI, IManageProductCategory manageProductCategory, string pageIndex = "1")
        {
            PageId = pageIndex;
            Title = "View 1";
            _commonFuncDI = commonFuncDI;
            // Both selections are already null here, so the inequality checks in the two setters
            // skip any refresh.
            SelectedCategory = null;
            SelectedSubCategory = null;
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageProductCategory = manageProductCategory;
            ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
            ReadVisibility();
            RefreshList(null);
            if (ShowProductCategory)
            {
                FillCategories(_categoryText);
            }
            ScreenName = $"Use Esc To Close, F2 To Add New.Use Arrow to Move/Enter To Select, F3 To Edit.";
            CategoryLabelText = "Category";
            SubCategoryLabelText = "Subcategory";

            SelectedCategory = null;
            SelectedSubCategory = null;
        }

        #endregion
        #endregion
        #region PropertyCallBackAndStaticFunction

        /// <summary>
        /// Set to true by SelectItem, AddNew and SelectUpItem after they move the current row.
        /// </summary>
        private bool _isProductListFocused;
        public bool IsProductListFocused
        {
            get
            {
                return _isProductListFocused;
            }
            set
            {
                SetProperty(ref _isProductListFocused, value);
            }
        }

        /// <summary>
        /// Hidden until ShowBatchNumber runs. While this is Visible, GetRecordsBy fetches batches,
        /// SendSelectedItem skips the batch count, and Close goes back to the product list instead
        /// of closing.
        /// </summary>
        private Visibility _showBatchNumberList = Visibility.Hidden;
        public Visibility ShowBatchNumberList
        {
            get
            {
                return _showBatchNumberList;
            }
            set
            {
                SetProperty(ref _showBatchNumberList, value);
            }
        }

        /// <summary>
        /// Hidden until ShowProductCodeWindow runs; that method sets it back to Hidden when its
        /// dialog is cancelled.
        /// </summary>
        private Visibility _showProductCodeList = Visibility.Hidden;
        public Visibility ShowProductCodeList
        {
            get
            {
                return _showProductCodeList;
            }
            set
            {
                SetProperty(ref _showProductCodeList, value);
            }
        }

        /// <summary>
        /// This field has no initializer, so it starts as Visibility.Visible, the enum's default
        /// value. GetRecordsBy runs the product queries only while it is Visible.
        /// </summary>
        private Visibility _showProductNameList;
        public Visibility ShowProductNameList
        {
            get
            {
                return _showProductNameList;
            }
            set
            {
                SetProperty(ref _showProductNameList, value);
            }
        }
        /// <summary>
        /// Result of the pick, together with SelectedBatchNumber and SelectedProductCodesIds. It is
        /// filled before CloseWindow ends the dialog.
        /// </summary>
        public string SelectedProductId { get; set; }

        public string SelectedBatchNumber { get; set; }

        public List<Model.ProductCodeItem> SelectedProductCodesIds { get; set; }

        public ICommand LoadMoreCommand { get; }

        #region BatchNumber

        private string _productName;
        /// <summary>
        /// The window passed with the first command that carried one. CloseWindow falls back to it
        /// when a later call passes null, as happens after the nested dialogs.
        /// </summary>
        private object _paramter;
        /// <summary>
        /// The row whose codes ShowProductCodeWindow searches; HandleProductCodes sets it just
        /// before opening that window.
        /// </summary>
        private ProductBatchNumberListEntity _productCodeItem;
        /// <summary>
        /// Sends the chosen row or rows. If any rows in ProductBatchNumberList are checked, those
        /// rows win over the current row. One checked row, or the current row alone, goes through
        /// the batch check: products with batches open the batch picker, and others go on to
        /// product codes. Several checked rows close the window at once. Exceptions, including a
        /// null ProductBatchNumberList, are logged.
        /// </summary>
        protected override void SendSelectedItem(object parameter)
        {
            try
            {
                if (ProductBatchNumberList.Where(x => x.IsSelected).ToArray().Length > 0)
                {
                    if (SelectedItems == null)
                    {
                        SelectedItems = new List<ProductBatchNumberListEntity>();
                    }
                    // Ordering by SelectionIndex keeps the order in which the rows were checked.
                    SelectedItems = ProductBatchNumberList.OrderBy(x => x.SelectionIndex).Where(x => x.IsSelected).ToList();
                    if (_paramter == null && parameter != null)
                    {
                        _paramter = parameter;
                    }
                    if (SelectedItems.Count == 1)
                    {
                        int count = 0;
                        // The count is fetched only while the product list is shown. In batch mode
                        // the row is already a batch, so count stays 0 and the flow goes to
                        // product codes.
                        if (!IsBatchListVisible())
                        {
                            count = _manageProducts.GeBatchNumberCount(SelectedItems!.FirstOrDefault()!.Name, SelectedItems!.FirstOrDefault()!.ProductId, 0, numberOfItemsLoaded, filter);
                        }
                        if (IsBatchListVisible() || count == 0)
                        {
                            parameter = HandleProductCodes(SelectedItems!.FirstOrDefault()!, parameter);
                        }
                        else
                        {
                            ShowBatchNumber(parameter, SelectedItems!.FirstOrDefault()!);
                        }
                    }
                    else
                    {
                        // Several checked rows are handed over through SelectedItems without any
                        // batch or code step.
                        parameter = CloseWindow(parameter);
                    }
                    return;
                }
                else if (List.Any(x => x.IsSelected) && SelectedItem == null)
                {
                    return;
                }

                if (SelectedItem != null)
                {
                    UiServices.SetBusyState();

                    _productName = SelectedItem.Name;
                    if (_paramter == null && parameter != null)
                    {
                        _paramter = parameter;
                    }
                    int count = 0;
                    if (!IsBatchListVisible())
                    {
                        count = _manageProducts.GeBatchNumberCount(SelectedItem.Name, SelectedItem.ProductId, 0, numberOfItemsLoaded, filter);
                    }
                    if (IsBatchListVisible() || count == 0)
                    {
                        parameter = HandleProductCodes(SelectedItem, parameter);
                    }
                    else
                    {
                        ShowBatchNumber(parameter, SelectedItem);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-SendSelectedItem", ex);
            }
        }

        /// <summary>
        /// Switches this window to batch mode and opens a modal batch-number search for the given
        /// product, owned by this view model's window. ActivatorUtilities resolves the remaining
        /// constructor arguments from the service provider and takes the product id and name as
        /// extra arguments. If the dialog is confirmed with a row chosen, that row's product and
        /// batch are stored and this window closes. Otherwise the batch list stays visible, so the
        /// next Close returns to the product list.
        /// </summary>
        private void ShowBatchNumber(object? parameter, ProductBatchNumberListEntity productBatchNumberListEntity)
        {
            ShowBatchNumberList = Visibility.Visible;
            ShowProductNameList = Visibility.Hidden;
            // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
            BatchNumberSearchViewModel _batchNumberSearchViewModel = ActivatorUtilities.CreateInstance<BatchNumberSearchViewModel>(_serviceProvider, productBatchNumberListEntity.ProductId, productBatchNumberListEntity.Name);

            SearchableItemWindow _addSearchableItemWindow = new SearchableItemWindow()
            {
                DataContext = _batchNumberSearchViewModel,
                ResizeMode = ResizeMode.NoResize,
            };
            Window owner = CommonAldavel.GetWindowByViewModel<ProductsSearchViewModel>(this);
            _addSearchableItemWindow.Owner = owner;
            _addSearchableItemWindow.ResizeMode = ResizeMode.NoResize;
            _addSearchableItemWindow.WindowStyle = WindowStyle.ToolWindow;
            CommonAldavel.TopMostWindow(_addSearchableItemWindow);
            if (_addSearchableItemWindow.ShowDialog() == true)
            {
                if (_batchNumberSearchViewModel.SelectedItem != null)
                {
                    SelectedProductId = _batchNumberSearchViewModel.SelectedItem.ProductId;
                    SelectedBatchNumber = _batchNumberSearchViewModel.SelectedItem.BatchNumber;
                    CloseWindow(parameter);
                }
            }
            IsSearchBoxFocused = true;
        }

        /// <summary>
        /// Decides by how many codes the product has. More than one opens the code picker. Exactly
        /// one is stored as the only selected code. None, or a null list, stores just the product
        /// id. The last two cases close this window. Example: codes [A] give
        /// SelectedProductCodesIds holding A's code and id, and leave SelectedProductId as it was.
        /// </summary>
        private object HandleProductCodes(ProductBatchNumberListEntity item, object? parameter)
        {
            List<ProductCodeEntity>? productCodes = GetProductCodes(item.ProductId);

            if (productCodes?.Count > 1)
            {
                _productCodeItem = item;
                ShowProductCodeWindow(parameter);
            }
            else
            {
                if (productCodes?.Count == 1)
                {
                    SelectedProductCodesIds = new List<Model.ProductCodeItem>()
                    {
                        new Model.ProductCodeItem()
                        {
                            Code=productCodes[0].Code,
                            Id= productCodes[0].Id
                        }
                    };
                }
                else
                {
                    SelectedProductId = item.ProductId;
                }
                parameter = CloseWindow(parameter);
            }
            return parameter;
        }

        /// <summary>
        /// Opens a modal product-code search for _productCodeItem with the current
        /// TransactionTypes. If the dialog is confirmed with a choice, the chosen codes are copied
        /// and this window closes; otherwise the product name list is shown again.
        /// </summary>
        private void ShowProductCodeWindow(object? parameter)
        {
            ShowProductCodeList = Visibility.Visible;
            ShowProductNameList = Visibility.Hidden;
            // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
            ProductCodeSearchViewModel _productCodeSearchViewModel = ActivatorUtilities.CreateInstance<ProductCodeSearchViewModel>(_serviceProvider, _productCodeItem.ProductId, _transactionTypes);
            SearchableItemWindow _addSearchableItemWindow = new SearchableItemWindow
            {
                DataContext = _productCodeSearchViewModel,
            };
            CommonAldavel.TopMostWindow(_addSearchableItemWindow);
            if (_addSearchableItemWindow.ShowDialog() == true
                && (_productCodeSearchViewModel.SelectedItem != null || _productCodeSearchViewModel.SelectedItems != null))
            {
                SelectedProductCodesIds = _productCodeSearchViewModel.SelectedItems;
                CloseWindow(parameter);
            }
            else
            {
                ShowProductNameList = Visibility.Visible;
                ShowProductCodeList = Visibility.Hidden;
            }
            IsSearchBoxFocused = true;
        }
        private List<ProductCodeEntity>? GetProductCodes(string productId)
        {
            return _manageProductCodes.GetProductCodeByProductId(productId);
        }

        private void SendMultipleItems(List<ProductBatchNumberListEntity>? list)
        {

        }
        /// <summary>
        /// Ends this dialog with a true result and returns the window it used. With no window
        /// passed, it uses the one saved in _paramter and also runs CloseCommand; with none saved,
        /// it only raises CloseWindowFlag. Setting DialogResult on a window opened with ShowDialog
        /// closes that window. Failures, such as a parameter that is not a Window, are logged, and
        /// the parameter is returned unchanged.
        /// </summary>
        private object? CloseWindow(object? parameter)
        {
            try
            {
                if (parameter == null)
                {
                    parameter = _paramter;
                    if (parameter != null)
                    {
                        ((Window)parameter).DialogResult = true;
                        ((RelayCommand)CloseCommand).CheckAndExecute(parameter);
                    }
                    else
                    {
                        CloseWindowFlag = true;
                    }
                }
                else
                {
                    ((Window)parameter).DialogResult = true;
                    CloseWindowFlag = true;
                }
                return parameter;
            }
            catch (Exception ex)
            {
                log.Error("ProductsSearchViewModel  CloseWindow " + ex.Message);
                return parameter;
            }
        }
        /// <summary>
        /// True only when the list has at most one row and the given row has a RemainingQuantity.
        /// Example: one row with quantity 5 gives true; two rows give false.
        /// </summary>
        private static bool IsProductHasSingleBatchNumber(List<ProductBatchNumberListEntity> products, ProductBatchNumberListEntity? productBatchNumberListEntity)
        {
            if (products.Count <= 1 && productBatchNumberListEntity.RemainingQuantity != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Batch mode is signalled only by ShowBatchNumberList being Visible.
        /// </summary>
        private bool IsBatchListVisible()
        {
            return ShowBatchNumberList == Visibility.Visible;
        }
        /// <summary>
        /// Moves the current row down by one, wraps to the first row, and focuses the list. An
        /// array parameter instead carries a window and another ProductsSearchViewModel, whose
        /// SelectedItem is copied. Example: with 3 rows and index 2, index + 1 is not below 3, so
        /// index becomes 0 and row 0 is selected.
        /// </summary>
        protected override void SelectItem(object parameter)
        {
            try
            {
                if (parameter is Array)
                {
                    object[] arr = (object[])parameter;
                    _paramter = (Window)arr[0];
                    ProductsSearchViewModel? viewModel = (ProductsSearchViewModel)arr[1];
                    SelectedItem = viewModel.SelectedItem;
                    return;
                }

                if (SelectedItem == null)
                {
                    index = 1;
                    _paramter = parameter;
                    SelectedItem = List.FirstOrDefault();

                }
                else
                {
                    _paramter = parameter;
                    if (index + 1 < List.Count)
                    {
                        index++;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        index = 0;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[0];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-EditItem", ex);
            }
        }
        /// <summary>
        /// Position of SelectedItem in List as tracked by the arrow handlers in this class.
        /// </summary>
        int index;
        /// <summary>
        /// Moves the current row up by one and wraps to the last row; the body is the same as
        /// SelectUpItem. Example: with 4 rows and index 0, index - 1 is negative, so index becomes
        /// 3 and the last row is selected.
        /// </summary>
        protected override void AddNew(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = List.Count - 1;
                    _paramter = parameter;
                    SelectedItem = List.LastOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (index - 1 < List.Count && index - 1 >= 0)
                    {
                        index--;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        index = List.Count - 1;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[List.Count - 1];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {
                log.Error("ProductsSearchViewModel-EditItem", ex);
            }
        }
        /// <summary>
        /// Same upward move as AddNew; with nothing selected it starts at the last row.
        /// </summary>
        protected override void SelectUpItem(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    index = List.Count - 1;
                    _paramter = parameter;
                    SelectedItem = List.LastOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    if (index - 1 < List.Count && index - 1 >= 0)
                    {
                        index--;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        index = List.Count - 1;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[List.Count - 1];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception ex)
            {
                log.Error("ProductsSearchViewModel-EditItem", ex);
            }
        }
        private bool _disableBounce;
        /// <summary>
        /// Reloads the first page with the stored search text by assigning Filter, which runs
        /// GetRecordsBy. The parameter does not change the query.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                if (parameter != null && parameter != (object)"")
                {
                    var searchText = Convert.ToString(parameter);
                }
                log.Debug("Refresh " + ItemName + " list");
                Service = this;
                _disableBounce = true;
                Filter = GetSortData();
                _disableBounce = false;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-RefreshList", ex);
            }
        }
        /// <summary>
        /// Takes the typed text from the timer state and reloads the first page through Filter. A
        /// null text stays null until GetSortData turns it into an empty string.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                string? text = parameter != null ? parameter.ToString() : null;
                _searchText = text;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-FilterItem", ex);
            }
        }
        /// <summary>
        /// Opens the product editor for the current row, reloaded by id from the products service.
        /// After a save, the list is reloaded, the saved product and its last batch number become
        /// the result, and this window closes. Editing a product therefore also counts as choosing
        /// it.
        /// </summary>
        protected override void OpenEditWindow(object parameter)
        {
            try
            {
                log.Debug("Edit " + ItemName + " button");

                ProductListEntity _productListEntity = new ProductListEntity();

                if (SelectedItem == null)
                {
                    return;
                }
                _productListEntity = _manageProducts.GetProductById(SelectedItem.ProductId).FirstOrDefault();

                EditItemModel<ProductListEntity> _editViewModel;
                EditItemWindow _editItemWindow;
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    // Year 1 is the DateTime default value, so an unset expiry date is shown as
                    // today.
                    if (_productListEntity.ExpiryDate.Year == 1)
                    {
                        _productListEntity.ExpiryDate = DateTime.Now;
                    }
                    // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
                    _editViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, _productListEntity, false, ItemName);
                    _editViewModel.WindowState = WindowState.Normal;
                    _editItemWindow = new EditItemWindow
                    {
                        DataContext = _editViewModel,
                    };
                }
                else
                {
                    if (_productListEntity.ExpiryDate.Year == 1)
                    {
                        _productListEntity.ExpiryDate = DateTime.Now;
                    }
                    // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
                    _editViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, _productListEntity, false, ItemName);
                    _editViewModel.WindowState = WindowState.Normal;
                    _editItemWindow = new EditItemWindow
                    {
                        DataContext = _editViewModel,
                    };
                }
                CommonAldavel.TopMostWindow(_editItemWindow);
                _editItemWindow.ShowDialog();
                if (_editViewModel.SaveEdit)
                {
                    _productListEntity = _editViewModel.Item;
                    NotificationProvider.Info("Product saved", string.Format("Product name:{0}", _productListEntity.Name));
                    RefreshList(parameter);
                    SelectedProductId = _productListEntity.Id;
                    // The last batch returned for the product is taken as the selected batch. With
                    // none returned, SelectedBatchNumber keeps its earlier value.
                    var list = _manageBatchNumbers.GetBatchNumberByProductId(_productListEntity.Id);
                    if (list != null && list.Count > 0)
                    {
                        SelectedBatchNumber = list.LastOrDefault().BatchNo;
                    }
                    NotificationProvider.Info("New Product Added", string.Format("Product name:{0}", _productListEntity.Name));
                    CloseWindow(parameter);
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-EditItem", ex);
            }

        }
        /// <summary>
        /// Opens the editor for a new product with tax slab 0 and, for medical stores, today's
        /// expiry date. A saved product becomes the result, with its last batch number if it has
        /// one, and this window closes.
        /// </summary>
        protected override void OpenAddWindow(object parameter)
        {
            log.Debug("New " + ItemName + " button");
            EditItemWindow? _editItemWindow;
            EditItemModel<ProductListEntity> editItemViewModel;
            ProductListEntity _productListEntity = new ProductListEntity();
            _productListEntity.GSTTaxSlab = GSTTaxSlabEnum.Tax0;
            if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType))
            {
                _productListEntity.ExpiryDate = DateTime.Now;
                // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
                editItemViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, _productListEntity, true, "Product");
                editItemViewModel.WindowState = WindowState.Normal;
                _editItemWindow = new EditItemWindow()
                {
                    DataContext = editItemViewModel,
                };
            }
            else
            {
                // ActivatorUtilities is a part of the Microsoft.Extensions.DependencyInjection namespace
                editItemViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, _productListEntity, true, ItemName);
                editItemViewModel.WindowState = WindowState.Normal;
                _editItemWindow = new EditItemWindow()
                {
                    DataContext = editItemViewModel,
                };
            }
            CommonAldavel.TopMostWindow(_editItemWindow);
            _editItemWindow.ShowDialog();
            if (editItemViewModel.SaveEdit)
            {
                if (editItemViewModel.SaveEdit)
                {
                    _productListEntity = editItemViewModel.Item;
                    SelectedProductId = _productListEntity.Id;
                    var list = _manageBatchNumbers.GetBatchNumberByProductId(_productListEntity.Id);
                    if (list != null && list.Count > 0)
                    {
                        SelectedBatchNumber = list.LastOrDefault().BatchNo;
                    }
                    NotificationProvider.Info("New Product Added", string.Format("Product name:{0}", _productListEntity.Name));
                    CloseWindow(parameter);
                }
            }
        }
        private string _searchText;
        private System.Threading.Timer _timerSearch;
        /// <summary>
        /// SetProperty runs after the timer is scheduled, so the bound text updates at once while
        /// the search waits for the delay.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                try
                {
                    // Each keystroke replaces the pending timer, so only the last value typed
                    // filters, about 1 s after it was typed. FilterItems runs on a thread-pool
                    // thread and not on the UI thread.
                    _timerSearch?.Dispose();
                    _timerSearch = new System.Threading.Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                    _timerSearch.Change(1000, Timeout.Infinite);
                    SetProperty(ref _searchText, value);
                }
                catch (Exception ex)
                {
                    log.Error("InventoryViewModel-SearchText", ex);
                }
            }
        }
        /// <summary>
        /// Also normalises _searchText, so after any call it holds an empty string instead of null;
        /// GetRecordsBy passes that field to the queries.
        /// </summary>
        private SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            return new SortData("Name", ListSortDirection.Ascending, _searchText);
        }

        /// <summary>
        /// Goes back from the batch number list to the product list when it is shown,
        /// otherwise closes the window
        /// </summary>
        /// <param name="parameter"></param>
        protected override bool Close(object parameter)
        {
            try
            {
                if (ShowBatchNumberList == Visibility.Visible)
                {
                    ShowProductNameList = Visibility.Visible;
                    ShowBatchNumberList = Visibility.Hidden;
                    RefreshList("");
                    return false;
                }
                ((Window)parameter).Close();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Counts the products that match the current search text. Any error is logged and reported
        /// as 0.
        /// </summary>
        public int GetTotalCount()
        {
            try
            {
                SortData sortData = GetSortData();
                return _manageProducts.GetTotalProductsCount(sortData);
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
                return 0;
            }
        }


        private int _height;
        public int Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }

        ICommand _checkItemCommand;

        #endregion

        /// <summary>
        /// Created on first read; it can always execute.
        /// </summary>
        public ICommand CheckItemCommand
        {
            get
            {
                if (_checkItemCommand == null)
                {
                    _checkItemCommand = new RelayCommand(new Action<object>(CheckItem), b => { return true; });
                }
                return _checkItemCommand;
            }
        }

        /// <summary>
        /// Reads the column settings from the store type's settings XML under SystemFilePath.
        /// Without the file, it returns and every flag keeps its value. ShowRemainingQuantity
        /// becomes 100 or 0; a value above 0 makes GetRecordsBy use the stock query.
        /// ShowProductCategory decides whether the constructors fill categories.
        /// </summary>
        private void ReadVisibility()
        {
            string path = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(path);
            string getNodeName = _commonFuncDI.GetNodeName(null, false, "ProductsSearchView");
            // The leading double slash finds the first element with that name anywhere in the
            // document.
            System.Xml.XmlNode xmlNode = xmlDocument.SelectSingleNode("//" + getNodeName);
            if (_commonFuncDI.ReadeAttr(xmlNode, "ShowRemainingQuantity", true))
            {
                ShowRemainingQuantity = 100;
            }
            else
                ShowRemainingQuantity = 0;
            ShowProductCategory = _commonFuncDI.ReadeAttr(xmlNode, "ShowProductCategory", false);
            ShowProductSubcategory = _commonFuncDI.ReadeAttr(xmlNode, "ShowProductSubcategory", false);

        }

        private bool _showProductCategory;

        public bool ShowProductCategory
        {
            get
            {
                return _showProductCategory;
            }
            set
            {
                SetProperty(ref _showProductCategory, value);
            }
        }

        private bool _showProductSubcategory;

        public bool ShowProductSubcategory
        {
            get
            {
                return _showProductSubcategory;
            }
            set
            {
                SetProperty(ref _showProductSubcategory, value);
            }
        }

        private int _showRemainingQuantity;

        public int ShowRemainingQuantity
        {
            get
            {
                return _showRemainingQuantity;
            }
            set
            {
                SetProperty(ref _showRemainingQuantity, value);
            }
        }

        /// <summary>
        /// Rows bound to the list. Each first-page load replaces it and LoadMoreAsync appends to
        /// it, while List holds only the latest fetch.
        /// </summary>
        public ObservableCollection<ProductBatchNumberListEntity> _productBatchNumberList;

        public ObservableCollection<ProductBatchNumberListEntity> ProductBatchNumberList
        {
            get
            {
                return _productBatchNumberList;
            }
            set
            {
                SetProperty(ref _productBatchNumberList, value);
            }
        }

        /// <summary>
        /// Opens the search settings editor and re-reads the flags when it is confirmed. Rows are
        /// not reloaded here, so a changed query choice applies from the next refresh.
        /// </summary>
        public override void OpenSetting(object parameter)
        {
            SettingProductSearchViewModel settingProductSearchViewModel = new SettingProductSearchViewModel(_commonFuncDI);
            settingProductSearchViewModel.WindowState = WindowState.Normal;
            EditItemWindow editItemWindow = new EditItemWindow()
            {
                DataContext = settingProductSearchViewModel,
            };
            CommonAldavel.TopMostWindow(editItemWindow);
            if (editItemWindow.ShowDialog() == true)
            {
                ReadVisibility();
            }
        }


        #endregion

        private void CheckItem(object obj)
        {

        }

        #region List
        /// <summary>
        /// Checked rows, in check order, captured at the start of each GetRecordsBy and kept at the
        /// top of every fetch.
        /// </summary>
        private List<ProductBatchNumberListEntity>? _alreadySelectedItems;
        /// <summary>
        /// Runs the query for one page into List. In product mode it chooses among the stock query
        /// and the two plain product queries, using ShowRemainingQuantity and the selections. In
        /// batch mode it lists the chosen product's batches. With neither mode active, List keeps
        /// its earlier rows. Checked rows are then merged on top, and a first-page load publishes
        /// the result to ProductBatchNumberList.
        /// </summary>
        public ICollection<Object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData, string productName)
        {
            try
            {
                #region Item where _selectedItem
                if (ProductBatchNumberList != null)
                {
                    // The snapshot is taken before List is replaced, so checked rows survive the
                    // new query. With no collection yet, the previous snapshot is kept.
                    _alreadySelectedItems = ProductBatchNumberList.Where(x => x.IsSelected).OrderBy(x => x.SelectionIndex).ToList();
                }
                if (ShowProductNameList == Visibility.Visible)
                {
                    ProductCategoryEntity productCategoryEntity = null;
                    string categoryId = null;
                    // The category id comes from the typed text, not from SelectedCategory. A name
                    // with no match sends "None" instead of null, which keeps it distinct from no
                    // text at all.
                    if (!string.IsNullOrEmpty(_categoryText))
                    {
                        productCategoryEntity = _manageProductCategory.GetCategoryByName(_categoryText);
                        if (productCategoryEntity != null && productCategoryEntity.Id != null)
                            categoryId = productCategoryEntity.Id;
                        else
                        {
                            categoryId = "None";
                        }
                    }
                    string subCategoryId = null;
                    if (!string.IsNullOrEmpty(_subcategoryText))
                    {
                        var subCategoryEntity = _manageProductsSubCategories.GetProductSubCategoryByName(_subcategoryText);
                        if (subCategoryEntity != null && subCategoryEntity.Id != null)
                            subCategoryId = subCategoryEntity.Id;
                        else
                        {
                            subCategoryId = "None";
                        }
                    }

                    // A ShowRemainingQuantity above 0 selects the stock query, which always gets
                    // the resolved ids. Otherwise the selections decide which ids are passed.
                    // Example: with "General" typed but SelectedCategory null, the product query
                    // runs with no category id.
                    if (ShowRemainingQuantity > 0)
                        List = _manageTransactions.ListProductsWithRemainingQuantity(categoryId, subCategoryId, _searchText, startingIndex, numberOfRecords, sortData);
                    else if (_selectedCategory == null)
                    {
                        log.Info("Select Category is null-->");
                        List = _manageProducts.ListProductsWithOutQuantity(null, null, _searchText, startingIndex, numberOfRecords, sortData);
                    }
                    else
                    {
                        log.Info("Select Category is not null->" + _selectedCategory.DisplayName);
                        if (_selectedSubCategory == null)
                        {
                            log.Info("Select Subcategory is null");
                            List = _manageProducts.ListProductsWithOutQuantity(categoryId, null, _searchText, startingIndex, numberOfRecords, sortData);
                        }
                        else
                        {
                            log.Info("Select Subcategory is not null-->" + _selectedCategory.DisplayName);
                            List = _manageProducts.ListProductsWithOutQuantity(categoryId, subCategoryId, _searchText, startingIndex, numberOfRecords, sortData);
                        }
                    }
                }
                else if (SelectedItem != null)
                {
                    // In batch mode the rows are the batches of the current product, filtered by
                    // productName and the search text.
                    List = _manageTransactions.ListProductsWithRemainingQuantityForBatchNumber(SelectedItem.ProductId, productName, _searchText, startingIndex, numberOfRecords, sortData);
                }

                var count = List.Count;
                // Selected rows are put at the top. A fetched row with the product and batch of a
                // selected row is dropped so it does not appear twice.
                if (_alreadySelectedItems != null)
                {
                    List.RemoveAll(x => _alreadySelectedItems.Any(s => s.ProductId == x.ProductId && s.BatchNumber == x.BatchNumber));
                    // Example: checked row (P1, B1) and fetch [(P1, B1), (P2, B2)] give [(P1, B1)
                    // checked, (P2, B2)].
                    List.InsertRange(0, _alreadySelectedItems);
                }
                // Only a first-page load replaces the bound collection and resets paging;
                // LoadMoreAsync merges later pages itself.
                if (startingIndex == 0)
                {
                    ProductBatchNumberList = CommonFunc.ConvertListToObservableCollection(List);
                    _page = 1;
                }
                // The returned list is empty. Callers get the rows through List and
                // ProductBatchNumberList.
                var entities = new List<Object>();
                return entities;
                #endregion
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetRecordsBy", ex);
                // On error an empty list is returned, and List and ProductBatchNumberList keep
                // whatever state they had reached.
                return new List<Object>();
            }
        }
        #endregion
    }
}
