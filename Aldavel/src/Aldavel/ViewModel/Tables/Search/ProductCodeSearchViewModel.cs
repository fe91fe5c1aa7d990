/*
 * Lists the product codes of one product so the user can pick one or several, showing unsold codes
 * for purchases and other transaction types and sold codes for sales. The constructor stores the
 * product id and transaction type and calls RefreshList. Assigning Filter, which RefreshList and
 * the debounced FilterItems both do, calls GetRecordsBy; it rebuilds List and keeps checked items
 * at the top. The navigation commands move SelectedItem through List using the shared index field.
 * SendSelectedItem then fills SelectedItems and closes the dialog through the Window kept in
 * _paramter. The add and edit dialogs report saved codes through ProdcutCodeViewModel_OnSave1,
 * which replaces List and writes the codes back to the product.
 */
using BusinessLayer.Interface;

using CommonLib;

using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;

using log4net;

using Microsoft.Extensions.DependencyInjection;

using PagingControlProject;

using Red_Inventory_Management.Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Aldavel.Model;
using Aldavel.Service;

using EventArgs = Aldavel.Model.EventArgs<string>;

namespace Aldavel.ViewModel.Tables.Search
{
    /// <summary>
    /// List, SelectedItem, SelectedItems, CloseCommand, CloseWindowFlag, ItemName and TableName are
    /// not declared in this class and come from the SearchModel base.
    /// </summary>
    public class ProductCodeSearchViewModel : SearchModel<ProductCodeItem>
    {
        private static readonly ILog log = LogManager.GetLogger(
 System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IManageProducts _manageProducts;
        private IManageProductCodes _manageProductCodes;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Holds 180 when the configured store type equals the medical store description and 0
        /// otherwise; both constructors set it.
        /// </summary>
        private int _showColumnForMedicalOnly;
        /// <summary>
        /// RefreshList sets this to the instance itself.
        /// </summary>
        public ProductCodeSearchViewModel Service { get; set; }
        /// <summary>
        /// Only the parameterised constructor sets this, so after the parameterless one it stays
        /// null and GetRecordsBy never fills List.
        /// </summary>
        private string _productId;
        /// <summary>
        /// Starts with a null search text; RefreshList and FilterItems replace it with a SortData
        /// that also carries the transaction type.
        /// </summary>
        private object filter = new SortData("Name", ListSortDirection.Ascending, null);
        private ICommand _goTo2;
        private ICommand _goTo3;
        private bool _isProductListFocused;
        private Visibility _showProductNameList = Visibility.Hidden;
        /// <summary>
        /// Setting Filter reloads the first 20 records for the current product id. GetRecordsBy
        /// only refills List when it gets a product id, so with none this setter leaves the list
        /// as it is.
        /// </summary>
        public object Filter
        {
            get { return filter; }
            set
            {
                SetProperty(ref filter, value, "Filter");
                SortData sortData = GetSortData();
                // Every assignment to Filter, including those in RefreshList and FilterItems,
                // fetches from the code store again, so each search or refresh costs one query.
                GetRecordsBy(0, 20, sortData, _productId);
            }
        }

        /// <summary>
        /// Close checks this value. While it is Visible, closing steps back to the name list and
        /// the window stays open.
        /// </summary>
        private Visibility _showProductCodeList = Visibility.Collapsed;
        private readonly ICommonFuncDI commonFuncDI = new CommonFuncDI();
        private string _productCode;
        /// <summary>
        /// Holds the Window handed to the navigation or select commands, so a later
        /// SendSelectedItem call with no parameter can still set DialogResult and close that
        /// window.
        /// </summary>
        private object _paramter;
        /// <summary>
        /// Position of SelectedItem in List as tracked by SelectItem, AddNew and SelectUpItem; it
        /// is not updated when SelectedItem changes any other way, and it is not reset when List is
        /// rebuilt.
        /// </summary>
        private int index;
        private string _searchText;
        /// <summary>
        /// Copied into every SortData built here; GetRecordsBy uses it to pick sold or unsold
        /// codes, and ProdcutCodeViewModel_OnSave1 uses it to choose which saved codes stay listed.
        /// </summary>
        private TransactionType _transactionTypes;

        /// <summary>
        /// Exceptions from the load are logged and swallowed, so the object can be left partly set;
        /// the service provider is assigned again after the try block so it is set even if an
        /// earlier step threw.
        /// </summary>
        public ProductCodeSearchViewModel(string productId, TransactionType transactionType,
            IManageProducts manageProducts, IManageProductCodes manageProductCodes, IServiceProvider serviceProvider)
        {
            try
            {
                Init();
                _transactionTypes = transactionType;
                _productId = productId;
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                _manageProductCodes = manageProductCodes;
                _serviceProvider = serviceProvider;
                // _productId is already stored at this point, so the Filter assignment inside
                // RefreshList and its explicit load both fetch codes for this product.
                RefreshList(productId);
                _manageProducts = manageProducts;
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-GetTotalCount", error);
            }

            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Sets the names the base class and the window show; both constructors call it first.
        /// </summary>
        private void Init()
        {
            ItemName = "ProductCode";
            TableName = "Product Codes";
            Title = "Product Code Search";
        }

        /// <summary>
        /// Leaves the managers and the product id null, so RefreshList(null) loads nothing, and
        /// GetTotalCount or the add and edit dialogs fail inside their own handling.
        /// </summary>
        public ProductCodeSearchViewModel()
        {
            try
            {
                Init();
                _alreadySelectedItems = new List<ProductCodeItem>();
                ShowColumnForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? 180 : 0;
                RefreshList(null);
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-GetTotalCount", error);
            }
        }

        public int ShowColumnForMedicalOnly
        {
            get { return _showColumnForMedicalOnly; }
            set { this.SetProperty<int>(ref _showColumnForMedicalOnly, value, "ShowColumnForMedicalOnly"); }
        }

        public event EventHandler<EventArgs> ViewChanged;
        public string PageId { get; set; }
        public string Title { get; set; }

        public bool IsProductListFocused
        {
            get { return _isProductListFocused; }
            set { SetProperty(ref _isProductListFocused, value, "IsProductListFocused"); }
        }

        public Visibility ShowProductCodeList
        {
            get { return _showProductCodeList; }
            set { SetProperty(ref _showProductCodeList, value, "ShowProductCodeList"); }
        }

        public Visibility ShowProductNameList
        {
            get { return _showProductNameList; }
            set { SetProperty(ref _showProductNameList, value, "ShowProductNameList"); }
        }

        /// <summary>
        /// Uses the checked items when any exist. Otherwise it uses the single SelectedItem. With
        /// neither, nothing happens and the window stays open.
        /// </summary>
        protected override void SendSelectedItem(object parameter)
        {
            try
            {
                if(List.Where(x => x.IsSelected).ToArray().Length > 0)
                {
                    if(SelectedItems == null)
                    {
                        SelectedItems = new List<ProductCodeItem>();
                    }
                    // Checked items come out in the order they were checked, by SelectionIndex,
                    // not in list order.
                    SelectedItems = List.OrderBy(x => x.SelectionIndex).Where(x => x.IsSelected).ToList();

                    // Keeps the first window seen so a later call without a parameter can still
                    // close it.
                    if(_paramter == null && parameter != null)
                    {
                        _paramter = parameter;
                    }
                    parameter = CloseWindow(parameter);
                }
                else if(SelectedItem != null)
                {
                    UiServices.SetBusyState();

                    _productCode = SelectedItem.Code;

                    // Matches on Code, so every entry in List carrying the selected code is
                    // returned, not just the selected object.
                    SelectedItems = List.OrderBy(x => x.SelectionIndex).Where(x => x.Code == _productCode)
                        .ToList();

                    // Same closing steps as CloseWindow. With no stored window, CloseWindowFlag is
                    // raised instead so the view can close itself.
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
                }
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-SendSelectedItem", error);
            }
        }

        /// <summary>
        /// Returns the window actually used, which is the stored one when the caller passed null. A
        /// parameter that is not a Window throws on the cast; the error is logged and the parameter
        /// comes back unchanged.
        /// </summary>
        private object CloseWindow(object parameter)
        {
            try
            {
                if(parameter == null)
                {
                    parameter = _paramter;
                    if(parameter != null)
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
            catch(Exception e)
            {
                log.Error("ProductsSearchViewModel  CloseWindow " + e.Message);
                return parameter;
            }

        }

        /// <summary>
        /// True when the list has zero or one entries and the given entity has a RemainingQuantity;
        /// for example, a count of 1 with a quantity of 5 gives true, and a count of 2 gives false.
        /// </summary>
        private static bool IsProductHasSingleBatchNumber(List<ProductBatchNumberListEntity> products,
            ProductBatchNumberListEntity productBatchNumberListEntity)
        {
            return products.Count <= 1 && productBatchNumberListEntity.RemainingQuantity != null;
        }

        private bool IsProductCodeListVisible()
        {
            return ShowProductCodeList == Visibility.Visible;
        }

        /// <summary>
        /// An array parameter must hold a Window and then another instance of this view model; the
        /// selection is copied from that instance, and focus and index are left untouched.
        /// </summary>
        protected override void SelectItem(object parameter)
        {
            try
            {
                if (parameter is Array)
                {
                    object[] arr = (object[])parameter;

                    _paramter = (Window)arr[0];
                    ProductCodeSearchViewModel productCodeSearchVm = (ProductCodeSearchViewModel)arr[1];
                    SelectedItem = productCodeSearchVm.SelectedItem;
                }
                else
                {
                    if (SelectedItem == null)
                    {
                        index = 0;
                        _paramter = parameter;
                        // On an empty List this leaves SelectedItem null, so the next call starts
                        // here again.
                        SelectedItem = List.FirstOrDefault();
                    }
                    else
                    {
                        _paramter = parameter;
                        // Moves down and wraps: with 3 items and index 2, 2 + 1 is not below 3, so
                        // index becomes 0 and the first item is selected.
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
            }
            catch (Exception error)
            {

                log.Error("ProductsViewModel-EditItem", error);
            }
        }
        /// <summary>
        /// Moves the selection up one row with wrap-around; the steps are the same as in
        /// SelectUpItem.
        /// </summary>
        protected override void AddNew(object parameter)
        {
            try
            {
                if (SelectedItem == null)
                {
                    // On an empty List the index becomes -1 and SelectedItem stays null.
                    index = List.Count - 1;
                    _paramter = parameter;
                    SelectedItem = List.LastOrDefault();
                }
                else
                {
                    _paramter = parameter;
                    // Only the lower bound matters here: at index 0 the test fails, so the
                    // selection jumps to the last item. With 4 items, index 0 becomes 3.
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
            catch (Exception error)
            {
                log.Error("ProductsSearchViewModel-EditItem", error);
            }
        }
        /// <summary>
        /// Moves up with wrap-around. With no selection it starts at the last item, and from index
        /// 0 it jumps to the last one.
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
            catch (Exception error)
            {
                log.Error("ProductsSearchViewModel-EditItem", error);
            }
        }

        /// <summary>
        /// An empty string or null parameter means no product id. In that case the explicit load
        /// is skipped and only the Filter setter reloads, for the stored product id.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                string productId = "";
                if (parameter != null && parameter != "")
                {
                    productId = Convert.ToString(parameter);
                }
                log.Debug("Refresh " + ItemName + " list");
                // Exposes this instance through Service, which is set each time the list is
                // refreshed.
                Service = this;
                // Setting Filter already triggers a load, with the stored product id. The explicit
                // call after it uses the product id passed in.
                Filter = GetSortData();
                GetRecordsBy(startingIndex: 0, 20, Filter, productId);
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-RefreshList", error);
            }
        }
        /// <summary>
        /// Runs on the search timer's thread-pool callback with the typed text. _searchText is set
        /// first because GetSortData reads it, and assigning Filter then reloads for the stored
        /// product id.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                _searchText = parameter?.ToString();
                Filter = GetSortData();
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-FilterItem", error);
            }
        }

        /// <summary>
        /// Loads the product's existing codes, builds the edit view model through the service
        /// provider, pre-fills it, hooks the save handler and shows the edit dialog as a modal
        /// window.
        /// </summary>
        protected override void OpenEditWindow(object parameter)
        {
            try
            {
                log.Debug("New " + ItemName + " button");
                var productList = new ProductListEntity();
                var productCodes = _manageProductCodes.GetProductCodeByProductId(_productId);
                _productCodeWindow = new Views.Tables.Edit.ProductCodeWindow();
                // ActivatorUtilities resolves the constructor arguments of
                // EditProductCodeViewModel from the service provider.
                var viewModel = ActivatorUtilities.CreateInstance<
                    Edit.EditProductCodeViewModel>(_serviceProvider);
                var productCodeItems = GetProductCodeItem(productCodes);
                if (productCodeItems != null)
                {
                    viewModel.EnteredProductCodes = productCodeItems;
                }
                // Saving in the dialog runs ProdcutCodeViewModel_OnSave1 while the dialog is still
                // open, which rebuilds List and writes the codes to the product.
                viewModel.OnSave += ProdcutCodeViewModel_OnSave1;

                var editWindow = viewModel;
                editWindow.WindowState = WindowState.Normal;
                Red_Inventory_Management.Views.EditItemWindow edit
                    = new Red_Inventory_Management.Views.EditItemWindow
                        { DataContext = editWindow };
                CommonAldavel.TopMostWindow(edit, null);
                // ShowDialog blocks until the dialog closes, so SaveEdit is read only after
                // editing ends.
                edit.ShowDialog();
                if(editWindow.SaveEdit)
                {
                    Red_Inventory_Management.Notifications.NotificationProvider.Info("Product Code Updated", $"Product Code:{productList.Name}");
                }
            }
            catch (Exception error)
            {

                log.Error("ProductsViewModel-EditItem", error);
            }
        }

        /// <summary>
        /// A null input returns null, so the callers keep the view model's own EnteredProductCodes.
        /// Only Code, Id and IsSoldOut are copied, so ProductId stays unset on these items.
        /// </summary>
        private ObservableCollection<ProductCodeItem> GetProductCodeItem(IEnumerable<EntityLayer.TableEntity.ProductCodeEntity> productCodes)
        {
            if(productCodes == null)
            {
                return null;
            }
            var productCodeItems = new List<ProductCodeItem>();
            foreach(var productCode in productCodes)
            {
                productCodeItems.Add(new ProductCodeItem()
                {
                    Code = productCode.Code,
                    Id = productCode.Id,
                    IsSoldOut = productCode.IsSoldOut
                });
            }
            return CommonFunc.ConvertListToObservableCollection(productCodeItems);
        }

        /// <summary>
        /// Same steps as OpenEditWindow apart from the notification text, but with no try/catch, so
        /// a failure here reaches the command's caller.
        /// </summary>
        protected override void OpenAddWindow(object parameter)
        {
            log.Debug("New " + ItemName + " button");
            var productList = new ProductListEntity();
            var productCodes = _manageProductCodes.GetProductCodeByProductId(_productId);
            _productCodeWindow = new Views.Tables.Edit.ProductCodeWindow();
            var viewModel = ActivatorUtilities.CreateInstance<
                Edit.EditProductCodeViewModel>(_serviceProvider);
            var productCodeItems = GetProductCodeItem(productCodes);
            if (productCodeItems != null)
            {
                viewModel.EnteredProductCodes = productCodeItems;
            }
            viewModel.OnSave += ProdcutCodeViewModel_OnSave1;

            var editWindow = viewModel;
            editWindow.WindowState = WindowState.Normal;
            Red_Inventory_Management.Views.EditItemWindow edit
                = new Red_Inventory_Management.Views.EditItemWindow
                { DataContext = editWindow };
            CommonAldavel.TopMostWindow(edit, null);
            edit.ShowDialog();
            if (editWindow.SaveEdit)
            {
                Red_Inventory_Management.Notifications.NotificationProvider.Info("Product Code Added", $"Product Code:{productList.Name}");
            }
        }
        /// <summary>
        /// Holds the full code list from the last save, sold and unsold alike.
        /// </summary>
        public IEnumerable<ProductCodeEntity> ProductCodeList { get; set; }

        /// <summary>
        /// Gives each code without an Id a new GUID string. These are the same entity objects later
        /// passed to ModifyProduct, so the product is saved with those ids.
        /// </summary>
        private void ProdcutCodeViewModel_OnSave1(IEnumerable<EntityLayer.TableEntity.ProductCodeEntity> list)
        {
            ICommonFuncDI commonFunc = new CommonFuncDI();
            ProductCodeList = list;
            var codeItems = new List<ProductCodeItem>();
            foreach (var productCode in list)
            {
                if (string.IsNullOrEmpty(productCode.Id))
                {
                    productCode.Id = Guid.NewGuid().ToString();
                }
                codeItems.Add(commonFunc.Map<ProductCodeItem>(productCode));
            }

            // For a sale only codes with IsSoldOut true stay listed; for any other type, codes
            // with IsSoldOut false or unset stay.
            List = codeItems.Where(x => _transactionTypes == TransactionType.Sale ? x.IsSoldOut == true : x.IsSoldOut != true).ToList();
            var products = _manageProducts.GetProductById(_productId);
            // Fetches the product by the stored id and saves it with the whole list from the
            // dialog, not just the filtered rows.
            _manageProducts.ModifyProduct(products.FirstOrDefault(), list.ToList(), null, null, null);
        }

        private void ProdcutCodeViewModel_OnSave(IEnumerable<EntityLayer.TableEntity.ProductCodeEntity> list)
        {
            _productCodeWindow.Close();
        }

        /// <summary>
        /// Debounces typing. Each change disposes the pending timer and starts a one-shot timer
        /// that calls FilterItems after 1000 ms with the typed value. Typing "a" then "ab" within a
        /// second filters only for "ab".
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                try
                {
                    _timerSearch?.Dispose();
                    // A due time and period of -1 create the timer stopped; Change then arms it
                    // once, with no repeat.
                    _timerSearch = new Timer(FilterItems, value, -1, -1);
                    _timerSearch.Change(1000, -1);
                    this.SetProperty<string>(ref _searchText, value, "SearchText");
                }
                catch (Exception error)
                {
                    log.Error("InventoryViewModel-SearchText", error);
                }
            }
        }

        /// <summary>
        /// Turns a null search text into "" and writes it back to the field; the sort is always by
        /// Name ascending and carries the current transaction type.
        /// </summary>
        private SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            SortData SortData = new SortData("Name", ListSortDirection.Ascending, _searchText);
            SortData.TransactionType = _transactionTypes;
            return SortData;
        }

        /// <summary>
        /// Returning false keeps the window open. The first close swaps back to the name list and
        /// reloads with an empty id, which loads only through the Filter assignment for the stored
        /// product. Any later close needs a Window parameter.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (ShowProductCodeList == Visibility.Visible)
            {
                ShowProductNameList = Visibility.Visible;
                ShowProductCodeList = Visibility.Collapsed;
                RefreshList("");
                return false;
            }
            else
            {
                ((System.Windows.Window)parameter).Close();

                return true;
            }
        }

        /// <summary>
        /// Counts through the products manager with the current search; any error, including a
        /// missing manager, is logged and gives 0.
        /// </summary>
        public int GetTotalCount()
        {
            try
            {
                SortData sortData = GetSortData();
                return _manageProducts.GetTotalProductsCount(sortData);
            }
            catch (Exception error)
            {
                log.Error("ProductsViewModel-GetTotalCount", error);
                return 0;
            }
        }

        /// <summary>
        /// Kept so the next change to SearchText can dispose a pending search before starting a new
        /// one.
        /// </summary>
        private Timer _timerSearch;
        private Views.Tables.Edit.ProductCodeWindow _productCodeWindow;

        private int _height;

        public int Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value, "Height"); }
        }

        /// <summary>
        /// Checked items captured before each reload and put back at the top of the new List.
        /// </summary>
        private List<ProductCodeItem> _alreadySelectedItems;

        /// <summary>
        /// Returns an empty collection whether it succeeds or fails; the data reaches the view
        /// through List. Checked items are captured on every call, but List is replaced only when a
        /// product id is given.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData, string productId)
        {
            try
            {
                if (List != null)
                {
                    _alreadySelectedItems = List.Where(x => x.IsSelected).OrderBy(x => x.SelectionIndex).ToList();
                }

                if (!string.IsNullOrEmpty(productId))
                {
                    List<ProductCodeEntity> productCodes = null;
                    // Sale reads sold codes. Purchase and any other transaction type read unsold
                    // codes.
                    if (((SortData)sortData).TransactionType == TransactionType.Purchase)
                    {
                        productCodes = _manageProductCodes.GetUnsoldProductCodeByProductId(productId);
                    }
                    else if (((SortData)sortData).TransactionType == TransactionType.Sale)
                    {
                        productCodes = _manageProductCodes.GetSoldProductCodeByProductId(productId);
                    }
                    else
                    {
                        productCodes = _manageProductCodes.GetUnsoldProductCodeByProductId(productId);
                    }
                    List = new List<ProductCodeItem>();
                    // Only codes holding the search text are listed, ignoring case.
                    foreach (var productCode in productCodes.Where(x => x.Code.Contains(((SortData)sortData).SearchText ?? "", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Unlike GetProductCodeItem, this copy also sets ProductId.
                        List.Add(new ProductCodeItem()
                        {
                            Code = productCode.Code,
                            ProductId = productCode.ProductId,
                            Id = productCode.Id,
                            IsSoldOut = productCode.IsSoldOut
                        });
                    }

                    if (_alreadySelectedItems != null)
                    {
                        // Puts the earlier checked items first, in the order they were checked.
                        // For example, if B was checked before A, the new List starts with B, then
                        // A, then the fetched codes.
                        List.InsertRange(0, _alreadySelectedItems);
                    }
                }
                return new List<object>();

            }
            catch (Exception exp)
            {
                log.Error("ProductsViewModel-GetRecordsBy", exp);
                return new List<object>();
            }
        }
    }
}
