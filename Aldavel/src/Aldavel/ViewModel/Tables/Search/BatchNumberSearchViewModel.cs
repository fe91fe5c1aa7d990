/*
 * Drives a search dialog that lists the batch numbers of one product with their remaining
 * quantity, loaded through IManageTransactions into the inherited List. The product's name and id
 * travel together as a "name|id" string: the constructor builds it, RefreshList and GetRecordsBy
 * split it, and GetTotalCount splits it again to count the same rows. Typing in SearchText arms a
 * one-second timer that calls FilterItems, which rebuilds the sort data and reloads. The keyboard
 * steps walk a shared index through List with wrap-around and remember the window they came from,
 * so that SendSelectedItem can close that window with a true dialog result.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.ListEntity;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aldavel.Model;
using Aldavel.Service;
using System.Threading;
using System.Windows.Input;
using Common;

namespace Aldavel.ViewModel.Tables.Search
{
    public class BatchNumberSearchViewModel : SearchModel<ProductBatchNumberListEntity>
    {
        #region Variables
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageBatchNumbers _manageBatchNumbers;
        private IServiceProvider _serviceProvider;

        private int _showColumnForMedicalOnly;

        private ICommand _goTo2;
        private ICommand _goTo3;

        private bool _isProductListFocused;
        private Visibility _showProductNameList = Visibility.Visible;
        private Visibility _showBatchNumberList = Visibility.Collapsed;
        private string _productName;
        /// <summary>
        /// The window last handed to SelectItem, AddNew or SelectUpItem. SendSelectedItem falls
        /// back to it when it is invoked without a parameter, so the keyboard path can still close
        /// the dialog.
        /// </summary>
        object _paramter;
        /// <summary>
        /// The "name|id" string fixed by the first constructor and reused by FilterItems,
        /// OpenEditWindow and GetTotalCount. It stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private string _productParam;
        /// <summary>
        /// The position in List chosen by the last keyboard step. Only SelectItem, AddNew and
        /// SelectUpItem write it.
        /// </summary>
        int index = 0;
        private object filter = new SortData("Name", System.ComponentModel.ListSortDirection.Ascending, null);
        #endregion Variables
        ICommonFuncDI commonFuncDI = new CommonFuncDI();

        public object Filter { get => filter; set { SetProperty(ref filter, value); GetRecordsBy(0, 20, Filter, ""); } }
        public BatchNumberSearchViewModel Service { get; set; }

        /// <summary>
        /// Joins productName and productId as "name|id" before the first load. A '|' inside either
        /// value would shift where RefreshList and GetRecordsBy split them.
        /// </summary>
        public BatchNumberSearchViewModel(string productId, string productName,IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IServiceProvider serviceProvider)
        {
            try
            {
                ItemName = "product";
                TableName = "Products";
                Title = "Batch Number Search";
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                _productParam = productName+"|"+ productId;
                RefreshList(_productParam);
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-GetTotalCount", exp);
            }
            // These assignments sit outside the try, so the service provider is set even when the
            // initial RefreshList throws. OpenEditWindow and OpenAddWindow need _serviceProvider
            // to build their editors.
            _manageLogin = manageLogin;
            _serviceProvider = serviceProvider;
        }
        /// <summary>
        /// With no product, RefreshList(null) still queries, because the joined param "|" is not
        /// empty; it asks for an empty name and id. _productParam stays null here, so later
        /// FilterItems calls return from GetRecordsBy without reloading.
        /// </summary>
        public BatchNumberSearchViewModel()
        {
            try
            {
                ItemName = "product";
                TableName = "Products";
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                RefreshList(null);
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-GetTotalCount", exp);
            }
        }

        public int ShowColumnForMedicalOnly { get => _showColumnForMedicalOnly; set => SetProperty(ref _showColumnForMedicalOnly, value); }
        public event EventHandler<EventArgs<string>> ViewChanged;
        public string PageId { get; set; }
        public string Title { get; set; }

        public bool IsProductListFocused { get => _isProductListFocused; set => SetProperty(ref _isProductListFocused, value); }

        public Visibility ShowBatchNumberList { get => _showBatchNumberList; set => SetProperty(ref _showBatchNumberList, value); }
        public Visibility ShowProductNameList { get => _showProductNameList; set => SetProperty(ref _showProductNameList, value); }
        #region Methods

        /// <summary>
        /// Does nothing until a row is selected. Without a parameter it uses the window saved by
        /// the navigation methods. Setting DialogResult to true on a window shown with ShowDialog
        /// closes it, and CloseCommand then runs on that window. With no saved window it only
        /// raises CloseWindowFlag. A parameter that is not a Window fails the cast, and the error
        /// is only logged.
        /// </summary>
        override protected void SendSelectedItem(object parameter)
        {
            try
            {
                if (SelectedItem != null)
                {
                    UiServices.SetBusyState();
                    _productName = SelectedItem.Name;
                    if (parameter is null)
                    {
                        parameter = _paramter;
                        if (parameter != null)
                        {
                            ((Window)parameter).DialogResult = true;
                            (CloseCommand as RelayCommand).CheckAndExecute(parameter);
                        }
                        else
                        {
                            CloseWindowFlag = true;
                        }
                    }
                    else {
                        ((Window)parameter).DialogResult = true;
                        CloseWindowFlag = true;
                    }

                }
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-SendSelectedItem", exp);
            }
        }

        /// <summary>
        /// True when the list holds at most one entry and this entry has a remaining quantity.
        /// Example: one entry with RemainingQuantity 5 gives true; two entries, or one entry with a
        /// null quantity, give false.
        /// </summary>
        static bool IsProductHasSingleBatchNumber(List<ProductBatchNumberListEntity> products, ProductBatchNumberListEntity productBatchNumberListEntity)
        {
            return products.Count <= 1 && productBatchNumberListEntity.RemainingQuantity.HasValue;
        }
        bool IsBatchListVisible()
        {
            return ShowBatchNumberList == Visibility.Visible;
        }
        /// <summary>
        /// Moves the selection down one row and wraps to the top. An object[] parameter instead
        /// carries the dialog window at [0] and another instance of this view model at [1]; that
        /// instance's selection is copied and index does not move. Example with three rows: from
        /// index 2, 2+1 is not below 3, so index wraps to 0 and List[0] is selected. With no
        /// selection yet, the first row is taken.
        /// </summary>
        override protected void SelectItem(object parameter)
        {
            try
            {
                if (parameter is Array)
                {
                    var obj = (object[])parameter;
                    _paramter = (Window)(obj[0]);
                    var productViewmodel = (BatchNumberSearchViewModel)obj[1];
                    SelectedItem = productViewmodel.SelectedItem;
                }
                else {
                    if (SelectedItem == null)
                    {
                        index = 0;
                        _paramter = parameter;
                        SelectedItem = List.FirstOrDefault();
                    }
                    else
                    {
                        _paramter = parameter;
                        if (index+1 < List.Count)
                        {
                            index = index + 1;
                            SelectedItem = List[index];
                        }
                        else
                        {
                            index = 0;
                            // An empty list leaves the selection as it was and resets index to 0.
                            if (List.Count > 0)
                            {
                                SelectedItem = List[0];
                            }
                        }
                    }
                    IsProductListFocused = true;
                }
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-EditItem", exp);
            }
        }
        /// <summary>
        /// Moves the selection up one row and wraps to the bottom, with the same steps as
        /// SelectUpItem. Example with three rows: from index 0, index-1 is -1, so index becomes 2
        /// and List[2] is selected. With no selection yet, the last row is taken.
        /// </summary>
        override protected void AddNew(object parameter)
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
                    // The test index-1 < List.Count holds whenever index is in range, so the >= 0
                    // test is the one that triggers the wrap.
                    if (index-1 < List.Count && index-1 >= 0)
                    {
                        index = index - 1;
                        SelectedItem = List[index];
                    }
                    else
                    {
                        // On an empty list index becomes -1 and the selection is kept.
                        index = List.Count - 1;
                        if (List.Count > 0)
                        {
                            SelectedItem = List[List.Count - 1];
                        }
                    }
                }
                IsProductListFocused = true;
            }
            catch (Exception exp)
            {
                log.Error("ProductsSearchViewModel-EditItem", exp);
            }
        }
        /// <summary>
        /// Same upward step with wrap-around as AddNew. The parameter is stored as the window for
        /// SendSelectedItem.
        /// </summary>
        override protected void SelectUpItem(object parameter)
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
                        index = index - 1;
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
            catch (Exception exp)
            {
                log.Error("ProductsSearchViewModel-EditItem", exp);
            }
        }

        /// <summary>
        /// Splits the parameter into product name and id and reloads the first 20 rows. Example:
        /// "Aspirin|42" gives the name Aspirin and the id 42, and "Aspirin" gives the name with an
        /// empty id. Null or the empty literal leaves both values empty, but the load still runs
        /// because the joined param "|" is not empty.
        /// </summary>
        override protected void RefreshList(object parameter)
        {
            try
            {
                string productId = "";
                string productName = "";
                if(parameter != null && parameter != (object)"")
                {   
                    if(parameter.ToString().Contains("|"))
                    {
                        string[] words=parameter.ToString().Split('|');
                        productName = words[0];
                        productId = words[1];
                    }
                    else
                    {
                        productName = Convert.ToString(parameter);
                    }
                }
                
                log.Debug("Refresh " + ItemName + " list");
                Service = this;

                Filter = GetSortData();
                GetRecordsBy(0, 20, Filter, productName+"|"+productId);
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-RefreshList", exp);
            }
        }

        /// <summary>
        /// When the SearchText timer fires this method, it runs on a thread-pool thread with the
        /// typed text as its parameter. A null parameter clears the search, because GetSortData
        /// turns null into an empty string.
        /// </summary>
        override protected void FilterItems(object parameter)
        {
            try
            {
                string searchText = parameter?.ToString();
                _searchText = searchText;
                // The Filter setter calls GetRecordsBy with an empty param, and that returns
                // before querying, so the list is reloaded here with the product param.
                Filter = GetSortData();
                GetRecordsBy(0, 20, Filter, _productParam);
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-FilterItem", exp);
            }
        }

        /// <summary>
        /// Loads the full product for the selected batch row and opens it in a modal editor. A null
        /// SelectedItem, or a lookup that finds no product, throws inside the try and is only
        /// logged, so no window opens. The two branches differ only in the item name passed to the
        /// editor: "Product" for a medical store, ItemName otherwise.
        /// </summary>
        override protected void OpenEditWindow(object parameter)
        {
            try
            {
                log.Debug("Edit " + ItemName + " button");
                var Item = new ProductListEntity();
                Item = _manageProducts.GetProductById(SelectedItem.ProductId).FirstOrDefault();
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    // Year 1 is the year of an unset DateTime, so in that case the editor receives
                    // today's date.
                    if (Item.ExpiryDate.Year == 1)
                    {
                        Item.ExpiryDate = DateTime.Now;
                    }
                    var vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, Item, false, "Product");
                    vm.WindowState = System.Windows.WindowState.Normal;
                    var v = new EditItemWindow()
                    {
                        DataContext = vm
                    };
                    CommonAldavel.TopMostWindow(v);
                    v.ShowDialog();
                    if (vm.SaveEdit)
                    {
                        Item = vm.Item;
                        Red_Inventory_Management.Notifications.NotificationProvider.Info("Product saved", $"Product name:{Item.Name}");
                        // After the reload, the loop re-selects the row of the edited product.
                        // When several batch rows share its id, the last one wins.
                        RefreshList(_productParam);
                        foreach (var record in List)
                        {
                            if (Item.Id == record.ProductId)
                            {
                                SelectedItem = record;
                            }
                        }
                    }
                }
                else
                {
                    if (Item.ExpiryDate.Year == 1)
                    {
                        Item.ExpiryDate = DateTime.Now;
                    }
                    var vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, Item, false, ItemName);
                    vm.WindowState = System.Windows.WindowState.Normal;
                    var v = new EditItemWindow()
                    {
                        DataContext = vm
                    };
                    CommonAldavel.TopMostWindow(v);
                    v.ShowDialog();
                    if (vm.SaveEdit)
                    {
                        Item = vm.Item;
                        Red_Inventory_Management.Notifications.NotificationProvider.Info("Product saved", $"Product name:{Item.Name}");
                        RefreshList(_productParam);
                        foreach (var record in List)
                        {
                            if (Item.Id == record.ProductId)
                            {
                                SelectedItem = record;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-EditItem", exp);
            }
        }

        /// <summary>
        /// Opens an empty product in a modal editor, and only a medical store gets today's expiry
        /// date up front. No try surrounds this method, so an error while building the editor
        /// reaches the caller. A save shows a notification but does not reload List.
        /// </summary>
        override protected void OpenAddWindow(object parameter)
        {
            log.Debug("New " + ItemName + " button");
            EditItemWindow v;
            EditItemModel<ProductListEntity> vm;
            var Item = new ProductListEntity();
            if (CommonFunc.IsMedicalStore(CommonInfo.StoreType))
            {
                Item.ExpiryDate = DateTime.Now;
                vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, Item, true,"Product");
                vm.WindowState = System.Windows.WindowState.Normal;
                 v = new EditItemWindow()
                {
                    DataContext = vm
                };
            }
            else
            {
                 vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, Item, true, "Product");
                vm.WindowState = System.Windows.WindowState.Normal;
                 v = new EditItemWindow()
                {
                    DataContext = vm
                };
            }
            CommonAldavel.TopMostWindow(v);
            v.ShowDialog();
            if (vm.SaveEdit)
            {
                Item = vm.Item;
                Red_Inventory_Management.Notifications.NotificationProvider.Info("Product added", $"Product name:{Item.Name}");
            }
        }

        #endregion Methods

        #region SearchText
        private string _searchText;
        Timer _timerSearch;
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
                    // Each keystroke replaces the pending one-shot timer, so only the value left
                    // unchanged for 1000 ms reaches FilterItems.
                    _timerSearch?.Dispose();
                    // The timer is created stopped and then given one due time with no period, so
                    // it fires at most once.
                    _timerSearch = new Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                    _timerSearch.Change(1000, Timeout.Infinite);
                    SetProperty(ref _searchText, value);
                }
                catch (Exception exp)
                {
                    log.Error("InventoryViewModel-SearchText", exp);
                }
            }
        }

        /// <summary>
        /// When _searchText is null, this writes an empty string back into the field, so later
        /// queries never receive null search text. The result sorts by Name ascending and carries
        /// the current text.
        /// </summary>
        SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            SortData sortDesciption = new SortData("Name", ListSortDirection.Ascending, _searchText);
            return sortDesciption;
        }
        #endregion
        #region ShowItemList
        /// <summary>
        /// Acts as a two-step back action. While the batch list is visible, it switches back to the
        /// product list, reloads with an empty param and returns false, which leaves the window
        /// open. Otherwise parameter must be a Window; with anything else, 'as' yields null and the
        /// call throws, because no try surrounds it.
        /// </summary>
        override protected bool Close(object parameter)
        {
            if (ShowBatchNumberList == Visibility.Visible)
            {
                ShowProductNameList = Visibility.Visible;
                ShowBatchNumberList = Visibility.Collapsed;
                RefreshList("");
                return false;
            }     
            (parameter as Window).Close();
            return true;
        }

        #endregion
        /// <summary>
        /// Counts all matching rows by running the same query from row 0 with int.MaxValue as the
        /// row count. An error is logged and reported as 0.
        /// </summary>
        public int GetTotalCount()
        {
            try
            {
                SortData sortData = GetSortData();
                // The chosen product's batches, as GetRecordsBy lists them.
                string[] words = (_productParam ?? "").Split('|');
                return _manageTransactions.ListProductsWithRemainingQuantityForBatchNumber(words.Length > 1 ? words[1] : null, words[0], _searchText, 0, int.MaxValue, sortData).Count;
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-GetTotalCount", exp);
                return 0;
            }
        }
        int _height;
        public int Height { get => _height; set => SetProperty(ref _height, value); }

        /// <summary>
        /// Loads one page into List, not into the return value: a non-null return is always an
        /// empty collection, and an empty or null param returns null before any query. The text
        /// after the first '|' is the product id, and without a '|' the id is null. Example:
        /// startingIndex 0 and numberOfRecords 20 load the first 20 batch rows, filtered by
        /// _searchText.
        /// </summary>
        public ICollection<dynamic> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData,string param)
        {
            try
            {
                if(string.IsNullOrEmpty(param))
                {
                    return null;
                }
                string productId = null;
                string productName;
                string[] words = param.Split('|');
                if(words.Length > 1)
                {
                    productId = words[1];
                }

                productName = words[0];
                List = _manageTransactions.ListProductsWithRemainingQuantityForBatchNumber(productId, productName,_searchText, startingIndex, numberOfRecords, sortData);

                return new List<dynamic>();
            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-GetRecordsBy", exp);
                return new List<dynamic>();
            }
        }
    }
}
