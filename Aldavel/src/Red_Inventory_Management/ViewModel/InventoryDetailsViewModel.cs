/*
 * Shows the stock movements of one product: the transaction rows held by the `ListModel` base, the
 * opening stock and a running total quantity. The constructor stores the services, builds the
 * batch-number choices and loads the list. Batch numbers come from one of two places: products
 * that share the same name, where each batch is its own product row, or a batch table keyed by
 * product id. `_isBatchNumberInSeparateTable` records which source was used, and `GetClosingStock`
 * picks its query by it. Picking a batch through `SelBatchNumber` or `BatchNumber` switches the
 * product or batch and reloads. `Details` opens a transaction in an edit window, and a save there
 * raises `OnSave` with that transaction's type.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using CommonLib;
using Aldavel.ViewModel;
using Aldavel.Service;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using log4net;
using BusinessLayer.Interface;
using Aldavel.Model;
using EntityLayer;
using EntityLayer.TableEntity;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using GSTRAPI;
using UnitOfWorkDemo.Core.Models.Ledger;

namespace Red_Inventory_Management.ViewModel;

public class InventoryDetailsViewModel : ListModel<TransactionHeadListEntity>
{
    private IManageTransactions _manageTransactions;
    private IManageProducts _manageProducts;
    private IManagePartners _managePartner;
    private ICommonFuncDI _commonFuncDI;
    private IFileConfigGst _fileConfigGst;
    private IFileConfig _fileConfig;
    private IManageCompanyInformation _manageCompanyInformation;
    private BusinessLayer.IManageLogin _manageLogin;
    private IManageTransactionSetting _manageTransactionSetting;
    private IServiceProvider _serviceProvider;
    private IManageBatchNumbers _manageBatchNumber;

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    //No parameters.
    private InventoryDetailsViewModel()
    {
    }

    //Parameterized constructor.
    public InventoryDetailsViewModel(string productId, IManageTransactions manageTransactions, IManageProducts manageProducts, IManageTransactionSetting manageTransactionSetting, string name, GroupByEnum groupByEnum, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageBatchNumbers manageBatchNumber, ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IFileConfig fileConfig, BusinessLayer.IManageLogin manageLogin, IServiceProvider serviceProvider) : this()
    {
        _manageTransactions = manageTransactions;
        _manageProducts = manageProducts;
        _managePartner = managePartner;
        _commonFuncDI = commonFuncDI;
        _fileConfigGst = fileConfigGst;
        _fileConfig = fileConfig;
        _managePartner = managePartner;
        _manageCompanyInformation = manageCompanyInformation;
        _manageLogin = manageLogin;
        _manageTransactionSetting = manageTransactionSetting;
        _manageBatchNumber = manageBatchNumber;
        // `_productId` has to be set before `FillBatchNumberList` and `RefreshList`, because both
        // read it. At this point `_batchNumber` is still null, so the same-name lookup runs
        // without a batch filter.
        _productId = productId;
        _serviceProvider = serviceProvider;
        var x = _manageBatchNumber.GetBatchNumberByProductId(productId).Count;

        // `FillBatchNumberList` overwrites this value, setting it true only when it finds at least
        // one batch.
        ShowBatchNumber = true;
        FillBatchNumberList(name);
        RefreshList(null);
    }

    public delegate void CloseDlg();
    public event CloseDlg OnClose;
    protected override bool Close(object parameter)
    {
        // `CloseFinally` casts the parameter to `Window`, so any other non-null type throws. A
        // null parameter closes nothing and still returns true.
        return CloseFinally(parameter);
    }

    private bool CloseFinally(object parameter)
    {
        if (parameter != null)
            ((Window)parameter).Close();
        return true;
    }

    /// <summary>
    /// Appends to `BatchNumberClc` and never clears it, so a caller that refills must clear it
    /// first, as the `BatchNumber` setter does. When the name is shared by more than one product,
    /// each of those products' batch number becomes an entry whose value is the product id.
    /// Otherwise the entries come from the batch table, with the batch id as value.
    /// </summary>
    private void FillBatchNumberList(string name)
    {
        bool isBatchNumberInProductTable = false;

        if (!string.IsNullOrEmpty(name))
        {
            isBatchNumberInProductTable = _manageProducts.IsMoreThanOneProductExistBySameName(name, GetSortData());
        }

        if (isBatchNumberInProductTable)
        {
            var BatchNumberList = _manageProducts.GetProductByNameNBatchNumber(name, _batchNumber, false).Select(x =>
                    new CustomList<string, string>(x.BatchNumber, x.Id)).ToList();

            // The collection is created only when there is something to add, so it can stay null
            // when no same-name products are returned.
            if (BatchNumberClc == null && BatchNumberList.Count > 0)
                BatchNumberClc = new();

            foreach (var item in BatchNumberList)
            {
                BatchNumberClc.Add(new CustomList<string, string>(item.DisplayName, item.Value));
            }
            _isBatchNumberInSeparateTable = false;
        }
        else
        {
            List<BatchNumberEntity> batchNumbers = _manageBatchNumber.GetBatchNumberByProductId(_productId);

            foreach (var batchNo in batchNumbers)
            {
                if (BatchNumberClc == null)
                {
                    BatchNumberClc = new();
                }
                BatchNumberClc.Add(new CustomList<string, string>(batchNo.BatchNo, batchNo.Id));
            }
            // With zero batch rows the flag is not reset and keeps its earlier value.
            if (batchNumbers.Count > 0)
            {
                _isBatchNumberInSeparateTable = true;
            }
        }
        if (BatchNumberClc is not null && BatchNumberClc.Count > 0)
        {
            ShowBatchNumber = true;
        }
        else
        {
            ShowBatchNumber = false;
        }
    }

    private PagingControlProject.SortData GetSortData()
    {
        // Sorts by name ascending. It is used only for the duplicate-name check above.
        PagingControlProject.SortData sortResult = new PagingControlProject.SortData("Name", ListSortDirection.Ascending, "");
        return sortResult;
    }

    private decimal _totalQuantity;
    private decimal? _openingStock;
    private string _name;
    private ICommand _closeCommand;
    private bool _isBatchNumberInSeparateTable;
    public decimal TotalQuantity
    {
        get
        {
            return _totalQuantity;
        }
        set
        {
            SetProperty<decimal>(ref _totalQuantity, value, "TotalQuantity");
        }
    }
    private string _productId;
    public decimal? OpeningStock
    {
        get
        {
            return _openingStock;
        }
        set
        {
            SetProperty<decimal?>(ref _openingStock, value, "OpeningStock");
        }
    }
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            SetProperty<string>(ref _name, value, "Name");
        }
    }

    #region Details
    private ICommand _detailsCommand;
    private string _batchNumberId;
    private CustomList<string, string> _selBatchNumber;
    public ICommand DetailsCommand
    {
        get
        {
            try
            {
                if (_detailsCommand == null)
                    _detailsCommand = new RelayCommand(param => Details(param), param => true);
            }
            catch (Exception ex)
            {
                log.Error("PartnerTransactionsViewModel-DetailsCommand", ex);
            }
            return _detailsCommand;
        }
    }

    private void Details(object parameter)
    {
        try
        {
            UiServices.SetBusyState();
            TransactionHeadListEntity Item;
            EditItemModel<TransactionHeadListEntity> ETVM;
            // A row passed by the view is rebuilt from its header, and both Amount and Payment are
            // set to the header total. A null parameter falls back to the current `SelectedItem`.
            // If that is also null, the exception is caught below and the user sees the error
            // notification.
            if (parameter != null)
            {
                var item = (TransactionItemModel)parameter;
                var header = _manageTransactions.GetHeadByIdAndUpdated(item.HeadId);

                Item = new TransactionHeadListEntity
                {
                    Head = header,
                    Partner = _managePartner.GetParty(header.PartnerId).FirstOrDefault(),
                    PartyName = header.PartyName,
                    Amount =  header.TotalPrice,
                    Payment = header.TotalPrice
                };
                SelectedItem = Item;
            }

            // Kept so that `ETVM_OnSave` can report the type of the transaction being edited.
            _transactionType = SelectedItem.Head.TransactionType;
            log.Debug("Edit " + ItemName + " button");
            // The dialog edits a copy, so the list row stays unchanged unless the list is reloaded
            // after a save.
            var cloneItem = new TransactionHeadListEntity();
            EntityCloner.CloneProperties(SelectedItem, cloneItem);
            if (IsGridMode(cloneItem))
            {
                // Each store-type branch builds the same view model with the same arguments.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, cloneItem, false, ItemName, cloneItem.Head.TransactionType);
                }
                else if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
                {
                    ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, cloneItem, false, ItemName, cloneItem.Head.TransactionType);
                }
                else
                {
                    ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider, cloneItem, false, ItemName, cloneItem.Head.TransactionType);
                }
            }
            else
            {
                // Types outside `IsGridMode` open the party-payment editor in a normal, not
                // maximized, window.
                ETVM = ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider, cloneItem, false, ItemName, cloneItem.Head.TransactionType);
                ETVM.WindowState = WindowState.Normal;
            }

            EditItemView(parameter, cloneItem, ETVM);
        }
        catch (Exception e)
        {
            new StackTrace(e, true).GetFrame(0).GetFileLineNumber();
            log.Error("TransactionsViewModel-EditItem", e);
            NotificationProvider.Error("Error", "Please restart the application.");
        }
    }

    /// <summary>
    /// Returns true for the eleven item-based transaction types listed. Any other type goes to the
    /// payment editor.
    /// </summary>
    private static bool IsGridMode(TransactionHeadListEntity Item)
    {
        return Item.Head.TransactionType == TransactionType.Sale
            || Item.Head.TransactionType == TransactionType.Purchase
            || Item.Head.TransactionType == TransactionType.CreditNote
            || Item.Head.TransactionType == TransactionType.Payment
            || Item.Head.TransactionType == TransactionType.PurchaseReturn
            || Item.Head.TransactionType == TransactionType.DebitNote
            || Item.Head.TransactionType == TransactionType.SaleReturn
            || Item.Head.TransactionType == TransactionType.Quotation
            || Item.Head.TransactionType == TransactionType.PurchaseOrder
            || Item.Head.TransactionType == TransactionType.DeliveryChallan
            || Item.Head.TransactionType == TransactionType.BillOfMaterial;
    }

    private void EditItemView(object parameter, TransactionHeadListEntity Item, EditItemModel<TransactionHeadListEntity> ETVM)
    {
        EditItemWindow view = new EditItemWindow();
        view.DataContext = ETVM;
        // The handler is attached before the window shows, so a save made while it is open reaches
        // `ETVM_OnSave`.
        ETVM.OnSave += ETVM_OnSave;
        view.Show();
        // `Show` returns without waiting for the window to close, so `SaveEdit` is read right
        // after opening. Saves made later arrive through `ETVM_OnSave` instead.
        if (ETVM.SaveEdit)
        {
            Item = ETVM.Item;
            NotificationProvider.Info("Transaction saved", string.Format("Id: {0}\nDate: {1}\nPartner name: {2}", Item.Head.Id, Item.Head.Date.ToString("d"), Item.Partner?.Name));

            RefreshList(parameter);

            //Reset the selected Item to the to newly added Item
            foreach (var item in List)
            {
                // Compares by header id; if several rows match, the last one stays selected.
                if (Item.Head.Id == item.Head.Id)
                {
                    SelectedItem = item;
                }
            }
        }
    }
    #endregion

    #region Save
    public delegate void SaveDlg(TransactionType transactionType);
    public event SaveDlg OnSave;

    /// <summary>
    /// Re-selects the saved transaction in the current list without reloading it, then passes on
    /// the type stored by `Details`. The "#.##" format shows 1234.567 as "1234.57" and 0 as an
    /// empty string.
    /// </summary>
    private void ETVM_OnSave(TransactionHeadListEntity Item)
    {
        NotificationProvider.Info("Transaction added", string.Format("Invoice Number: {0}\nDate: {1}\nAmount: {2}", Item.Head.ReceiptNumber, Item.Head.Date.ToString("d"), Item.Head.TotalPrice.ToString("#.##")));

        if (List != null)
        {
            foreach (var item in List)
            {
                if (Item.Head.Id == item.Head.Id)
                {
                    SelectedItem = item;
                }
            }
        }

        OnSave?.Invoke(_transactionType);
    }
    #endregion

    public CustomList<string, string> SelBatchNumber
    {
        get
        {
            return _selBatchNumber;
        }
        set
        {
            // A non-null choice is first tried as a product with that name and batch. If one is
            // found, the view switches to that product. If not, the entry's value is kept as the
            // batch id. The reload happens before the change notification for this property.
            if (value != null)
            {
                var product = _manageProducts.GetProductByNameNBatchNumber(_name, value.DisplayName, true).FirstOrDefault();

                if(product != null)
                {
                    _productId = product.Id;
                    RefreshList("");
                }
                else
                {
                    _batchNumberId = value.Value;
                    RefreshList("");
                }
            }

            SetProperty(ref _selBatchNumber, value, "SelBatchNumber");
        }
    }
    public bool _showBatchNumber;

    public bool ShowBatchNumber
    {
        get
        {
            return _showBatchNumber;
        }
        set
        {
            SetProperty<bool>(ref _showBatchNumber, value, "ShowBatchNumber");
        }
    }

    
    public string _batchNumber;
    public string BatchNumber
    {
        get
        {
            return _batchNumber;
        }
        // Clears and refills the batch choices using `_name`, which holds the name from the last
        // load, not the constructor's name argument. A null value refills the choices but does not
        // reload.
        set
        {
            SetProperty<string>(ref _batchNumber, value, "BatchNumber");

            if (BatchNumberClc == null)
            {
                BatchNumberClc = new();
            }

            BatchNumberClc.Clear();

            FillBatchNumberList(_name);

            if (value != null)
            {
                var product = _manageProducts.GetProductByBatchNumber(value).FirstOrDefault();

                // If no product carries this batch number, `_productId` stays as it was.
                if (product is not null)
                {
                    _productId = product?.Id;
                }

                RefreshList("");
            }
        }
    }

    protected void Print(object parameter)
    {
        UiServices.SetBusyState();
        string companyName = _commonFuncDI.ReplaceInvalidCharForFileName(List.FirstOrDefault()?.Partner.Name) + "_Ledger";
    }

    /// <summary>
    /// Any parameter is ignored; every refresh recomputes the list and totals.
    /// </summary>
    protected override void RefreshList(object parameter)
    {
        GetClosingStock();
    }

    /// <summary>
    /// Loads the product's transactions and sums their `ListVariable` quantities, then adds the
    /// opening stock rounded to 2 places. Example: rows of 5 and -2 with an opening stock of 10.456
    /// give `OpeningStock` 10.46 and `TotalQuantity` 13.46. Each addition goes through the property
    /// setter and raises a change notification.
    /// </summary>
    public decimal GetClosingStock()
    {
        log.Debug("Refresh list: Inventory list details");
        if (!_isBatchNumberInSeparateTable)
        {
            List = _manageTransactions.ListInventoryDetails(_productId);
            TotalQuantity = 0;
            foreach (var item in List)
            {
                TotalQuantity += item.ListVariable;
            }
            (string, decimal?) opnStock = _manageTransactions.GetOpeningStock(_productId);
            Name = opnStock.Item1;
            // A missing opening stock counts as 0. The name comes from the same call as the stock
            // value.
            OpeningStock = Math.Round(opnStock.Item2 ?? 0, 2);
            TotalQuantity += OpeningStock ?? 0;
        }
        else
        {
            // In batch-table mode nothing can be queried without a batch. The method returns 0 and
            // leaves `List` and the totals as they were.
            if (string.IsNullOrEmpty(_batchNumber))
                return 0;
            List = _manageTransactions.ListInventoryDetailsByBatchNumber(_batchNumber, _productId);
            if (List == null)
            {
                return 0;
            }
            TotalQuantity = 0;
            foreach (var item in List)
            {
                TotalQuantity += item.ListVariable;
            }
            var openingStockCal = _manageTransactions.GetOpeningStockByBatchNumber(_batchNumber, _productId);
            OpeningStock = Math.Round(openingStockCal, 2);
            TotalQuantity += OpeningStock ?? 0;
            // In this mode the name is looked up separately by product id and becomes null if no
            // product is found.
            Name = _manageProducts.GetProductById(_productId).FirstOrDefault()?.Name;
        }

        return Math.Round(TotalQuantity, 2);
    }

    private ICommand _mouseDoubleClickedCommand;
    private CommonLib.TransactionType _transactionType;

    public ICommand MouseDoubleClickedCommand
    {
        get
        {
            // Double-clicking a row runs the same path as `DetailsCommand`, with the row as
            // parameter.
            if (_mouseDoubleClickedCommand == null)
                _mouseDoubleClickedCommand = new RelayCommand(s => Details(s), s => true);
            return _mouseDoubleClickedCommand;
        }
    }
    public ObservableCollection<CustomList<string, string>> _batchNumberClc;

    public ObservableCollection<CustomList<string, string>> BatchNumberClc
    {
        get
        {
            return _batchNumberClc;
        }
        set
        {
            SetProperty(ref _batchNumberClc, value, nameof(BatchNumberClc));
        }
    }

    /// <summary>
    /// Opens the transaction of a row, as the double-click does.
    /// </summary>
    private void OpenInvoice(object obj)
    {
        Details(obj);
    }
}
