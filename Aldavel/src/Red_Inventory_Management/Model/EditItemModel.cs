/*
 * Serves as the shared view model behind add and edit windows for an entity of type Entity, from
 * plain records to transactions such as bills, invoices and payments. The constructor works out
 * the window title, the screen name and which toolbar buttons show. It does this from the
 * transaction type, the item name and whether the store type is Mandi. The save, save-and-new and
 * copy commands all run the subclass's abstract Save, then raise OnSave with Item and set
 * SaveEdit; the first two also call the subclass's Close. CloseCommand and ClosingCommand share
 * the cancelClicked flag, so a window closed through the button is not checked again by its
 * closing event.
 */
using CommonLib;
using CommunityToolkit.Mvvm.Input;
using Common;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Red_Inventory_Management.Model
{
    /// <summary>
    /// Subclasses must supply Save, Close and OpenSetting; the other hooks (Print,
    /// OpenPrintSetting, CancelAction, SendInvoice, IssueBillOfMaterial, ImportPDF) have empty or
    /// trivial defaults they may override.
    /// </summary>
    public abstract class EditItemModel<Entity> : BindableBase
    {
        #region Title

        /// <summary>
        /// Name of the Item, used typically in Error/Warning popups so that
        /// this can be replaced by actual item name
        /// </summary>
        private string _itemName;

        private string _cancellContent;

        private string _screenName;

        private bool _hasMinimizeButton;

        // This is for hiding unwanted setting user control 
        public Visibility _settingVisibility;

        private EditItemModel()
        {
        }

        private CommunityToolkit.Mvvm.Input.RelayCommand<System.ComponentModel.CancelEventArgs> _closingCommand;

        /// <summary>
        /// Leaves every field at its default: no title or screen name, all Is...Visible flags false
        /// and HasMinimizeButton false, while EnableButtons stays true and WindowState stays
        /// Maximized from their initializers.
        /// </summary>
        protected EditItemModel(ICommonFuncDI commonFuncDI = null)
        {
        }

        private string _titleText;

        /// <summary>
        /// itemName must not be null, because ItemName.ToString() is called on every path below; a
        /// null transactionType means a plain record screen rather than a transaction.
        /// </summary>
        protected EditItemModel(
          Entity item
        , bool newRecord
        , string itemName
        , TransactionType? transactionType = null
        , ICommonFuncDI commonFuncDI = null
        )
        {
            Item = item;
            NewRecord = newRecord;
            ItemName = itemName;
            this.transactionType = transactionType;

            string transactionTypeText;

            // Without a transaction type the title is just the mode plus the item name, e.g.
            // NewRecord false and itemName "product" give "Edit product".
            if (transactionType == null)
            {
                _titleText = (NewRecord ? "New " : "Edit ") + ItemName;
            }
            else
            {
                transactionTypeText =
                    transactionType == TransactionType.Purchase ? "Bill " :
                    transactionType == TransactionType.Sale ? "Invoice " :
                    "Payment";

                ScreenName = transactionType == TransactionType.Purchase ? "Bill " :
                    (transactionType == TransactionType.Sale ? "Invoice " :
                    CommonFunc.GetEnumDescription(transactionType));

                // transactionTypeText is "Bill ", "Invoice " or "Payment", so this is false only
                // for the fallback text, which covers every type other than Purchase and Sale, not
                // only Payment. For those, ItemName is left out of the title; the enum name is
                // used instead, e.g. "Edit Quotation".
                if (transactionTypeText != TransactionType.Payment.ToString())
                {
                    // e.g. Purchase with NewRecord true and ItemName "Item" gives "New Bill Item",
                    // since the mapped text already ends in a space.
                    _titleText = (NewRecord ? "New " + transactionTypeText : "Edit " + transactionTypeText) + ItemName;
                }
                else
                {
                    _titleText = (NewRecord ? "New " : "Edit ") + transactionType.ToString();
                }
            }

            // The screen name comes from GetScreenName, so Purchase gives "Purchase" and any type
            // that method does not map gives the empty string.
            ScreenName = GetScreenName(transactionType);

            // The issue button shows only for work order entries.
            IsIssueButtonVisible = transactionType == TransactionType.WorkOrderEntry;

            // Print and duplicate-print buttons need a printable type and a non-Mandi store; on
            // the EWayBill screen only the single print button shows.
            if (IsPrintButtonVisibleCheck(transactionType) && CommonInfo.StoreType != CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Mandi))
            {
                // StateList gets the state names, the keys of GetAllStates, in ascending order;
                // the else branch fills it the same way, so it is set whatever the print outcome.
                StateList = CommonFunc.GetAllStates().Keys.OrderBy(x => x).ToList();
                IsPrintButtonVisible = true;
                if (ItemName == "EWayBill")
                {
                    IsPrintDupButtonVisible = false;
                }
                else
                {
                    IsPrintDupButtonVisible = true;
                }
            }
            else
            {
                StateList = CommonFunc.GetAllStates().Keys.OrderBy(x => x).ToList();
            }

            // The setting button shows for these eleven document types; Payment, Transaction and a
            // null type keep it hidden.
            if (
                transactionType == TransactionType.Sale ||
                transactionType == TransactionType.Purchase ||
                transactionType == TransactionType.PurchaseOrder ||
                transactionType == TransactionType.DebitNote ||
                transactionType == TransactionType.DeliveryChallan ||
                transactionType == TransactionType.CreditNote ||
                transactionType == TransactionType.SaleReturn ||
                transactionType == TransactionType.PurchaseReturn ||
                transactionType == TransactionType.Quotation ||
                transactionType == TransactionType.WorkOrderEntry ||
                transactionType == TransactionType.BillOfMaterial)
            {
                IsSettingButtonVisible = true;
            }

            // The e-way bill button needs a sale, purchase or return type, an item name other than
            // "EWayBill" and a non-Mandi store.
            if (IsEWayBillButtonVisibleCheck(transactionType) && CommonInfo.StoreType != CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Mandi))
            {
                IsEWayBillButtonVisible = true;
            }

            // Copy is offered for item names "product" and "Barcode", compared case-sensitively
            // unlike the lower-cased barcode test in IsPrintButtonVisibleCheck. It is also offered
            // for sales other than the EWayBill screen and for purchases.
            IsCreateCopyButtonVisible = ItemName.ToString() == "product" || ItemName.ToString() == "Barcode" ||
                (transactionType == TransactionType.Sale && ItemName != "EWayBill") ||
                transactionType == TransactionType.Purchase;

            // Every screen built here starts with the settings panel visible and a minimize
            // button, whatever the transaction type.
            SettingVisibility = Visibility.Visible;
            HasMinimizeButton = true;
        }
        #endregion

        /// <summary>
        /// Decides print support: a Mandi store never prints. Otherwise twelve transaction types
        /// print, and so does an item named "barcode" in any letter case, even with no transaction
        /// type.
        /// </summary>
        private bool IsPrintButtonVisibleCheck(TransactionType? transactionType)
        {
            if (CommonInfo.StoreType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Mandi))
            {
                return false;
            }
            if (transactionType == TransactionType.Sale || transactionType == TransactionType.CreditNote
                || transactionType == TransactionType.Payment ||
                transactionType == TransactionType.Purchase ||
                transactionType == TransactionType.Quotation ||
                transactionType == TransactionType.DeliveryChallan ||
                transactionType == TransactionType.PurchaseReturn ||
                transactionType == TransactionType.SaleReturn || ItemName.ToString().ToLower() == "barcode" ||
                transactionType == TransactionType.PurchaseOrder ||
                transactionType == TransactionType.WorkOrderEntry ||
                transactionType == TransactionType.BillOfMaterial ||
                transactionType == TransactionType.DebitNote)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only Sale, Purchase and their returns qualify, and never on the EWayBill screen itself;
        /// the store check is left to the caller.
        /// </summary>
        private bool IsEWayBillButtonVisibleCheck(TransactionType? transactionType)
        {
            if (ItemName != "EWayBill")
            {
                if (transactionType == TransactionType.Sale || transactionType == TransactionType.Purchase || transactionType == TransactionType.PurchaseReturn || transactionType == TransactionType.SaleReturn)
                {
                    return true;
                }
            }
            return false;
        }

        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                SetProperty(ref _itemName, value, "ItemName");
            }
        }

        public string CancellContent
        {
            get
            {
                return _cancellContent;
            }
            set
            {
                SetProperty(ref _cancellContent, value, "CancellContent");
            }
        }

        /// <summary>
        /// Maps the transaction type to a screen name: Purchase to "Purchase", Sale to "Sale" or
        /// "EWayBill" depending on ItemName, Payment to "Payment" and Transaction to its enum name.
        /// Anything else, including null, gives the empty string. ItemName must be set before
        /// calling, as the Sale case reads it.
        /// </summary>
        internal string GetScreenName(TransactionType? transactionType)
        {
            if (transactionType == TransactionType.Purchase)
                return "Purchase";
            else if (transactionType == TransactionType.Sale)
            {
                if (ItemName != "EWayBill")
                    return "Sale";
                else
                    return "EWayBill";
            }
            else if (transactionType == TransactionType.Payment)
                return "Payment";
            else if (transactionType == TransactionType.Transaction)
                return transactionType.ToString();
            else return "";
        }
        public string ScreenName
        {
            get
            {
                return _screenName;
            }
            set
            {
                SetProperty(ref _screenName, value, "ScreenName");
            }
        }
        public bool HasMinimizeButton
        {
            get
            {
                return _hasMinimizeButton;
            }
            set
            {
                SetProperty(ref _hasMinimizeButton, value, "HasMinimizeButton");
            }
        }
        public Visibility SettingVisibility
        {
            get
            {
                return this._settingVisibility;
            }
            set
            {
                this.SetProperty<Visibility>(ref this._settingVisibility, value, "SettingVisibility");
            }
        }
        /// <summary>
        /// Meant for the window's Closing event with its CancelEventArgs; the command is created on
        /// first read and reused after that.
        /// </summary>
        public RelayCommand<CancelEventArgs> ClosingCommand
        {
            get
            {
                if (this._closingCommand == null)
                    this._closingCommand = new RelayCommand<CancelEventArgs>(new Action<CancelEventArgs>(this.Closing));
                return this._closingCommand;
            }
        }

        /// <summary>
        /// Runs when the window is about to close. Unless the close came from CloseCommand
        /// (cancelClicked), it asks the subclass's Close with an empty string and cancels the close
        /// when that returns false. An exception thrown inside is caught, and the window then
        /// closes unless Cancel was already set.
        /// </summary>
        private void Closing(CancelEventArgs args)
        {
            try
            {
                if (!cancelClicked && !Close(""))
                {
                    if (args != null)
                    {
                        args.Cancel = true;
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        private void ClosingDirect(CancelEventArgs args)
        {
            try
            {
                if (args != null)
                {
                    args.Cancel = true;
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Read-only and set once in the constructor, so a later change of NewRecord or ItemName
        /// does not change the title.
        /// </summary>
        public string TitleText
        {
            get
            {
                return _titleText;
            }
        }

        /// <summary>
        /// Built on each read: "Add " or "Save " plus ItemName, chosen by NewRecord, or "Generate
        /// EWayBill" on the EWayBill screen; e.g. a new "product" reads "Add product". It raises no
        /// change notification of its own.
        /// </summary>
        public string OkButtonText
        {
            get

            {
                string okButtonText = "";
                if (ItemName != "EWayBill")
                {
                    okButtonText = NewRecord ? "Add " : "Save ";
                }
                else
                {
                    okButtonText = "Generate ";
                }

                return okButtonText + ItemName;
            }
        }

        private Entity _item;
        public Entity Item
        {
            get
            {
                return _item;
            }
            set
            {
                SetProperty(ref _item, value, "Item");
            }
        }

        private bool _newRecord;
        public bool NewRecord
        {
            get
            {
                return _newRecord;
            }
            set
            {
                SetProperty(ref _newRecord, value, "NewRecord");
            }
        }

        /// <summary>
        /// Kept from the constructor argument; null for screens that are not transactions.
        /// </summary>
        TransactionType? transactionType;

        private bool _saveEdit;
        public bool SaveEdit
        {
            get
            {
                return _saveEdit;
            }
            set
            {
                SetProperty(ref _saveEdit, value, "SaveEdit");
            }
        }

        /// <summary>
        /// Starts true, so anything bound to EnableButtons is enabled until a subclass turns it
        /// off.
        /// </summary>
        bool _enableButtons = true;

        private bool _isIssueButtonVisible;

        public bool IsIssueButtonVisible
        {
            get
            {
                return _isIssueButtonVisible;
            }
            set
            {
                SetProperty(ref _isIssueButtonVisible, value, "IsIssueButtonVisible");
            }
        }

        bool SettingCanExecute(object obj)
        {

            if (ItemName == "Partner")
            {

                return true;
            }
            return false;
        }

        public void SettingCall(object parameter)
        {
            OpenSetting(parameter);
        }
        private ICommand _saveCommand;
        /// <summary>
        /// Runs Validate and is enabled by SaveCanExecute. The first read also sets IsDataGridForce
        /// to true, and SaveNNewCommand does the same.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    IsDataGridForce = true;
                    _saveCommand = new RelayCommand(Validate, SaveCanExecute);
                }
                return _saveCommand;
            }
            set
            {
                SetProperty(ref _saveCommand, value, "SaveCommand");
            }
        }

        private ICommand _saveNNewCommand;

        public ICommand SaveNNewCommand
        {
            get
            {
                if (_saveNNewCommand == null)
                {
                    IsDataGridForce = true;
                    _saveNNewCommand = new RelayCommand(ValidateNNew, SaveCanExecute);
                }
                return _saveNNewCommand;
            }
            set
            {
                SetProperty(ref _saveNNewCommand, value, "SaveNNewCommand");
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // Cancel reuses SaveCanExecute as its enable rule, so whatever disables save
                    // also disables cancel; it runs the CancelAction hook, which is empty by
                    // default.
                    _cancelCommand = new RelayCommand(CancelAction, SaveCanExecute);
                }
                return _cancelCommand;
            }
            set
            {
                SetProperty(ref _cancelCommand, value, "CancelCommand");
            }
        }

        private ICommand _sendInvoiceCommand;

        public ICommand SendInvoiceCommand
        {
            get
            {
                if (_sendInvoiceCommand == null)
                {
                    // Always enabled; SendInvoice does nothing unless a subclass overrides it.
                    _sendInvoiceCommand = new RelayCommand(SendInvoice, b => true);
                }
                return _sendInvoiceCommand;
            }
        }

        private ICommand _issueCommand;

        public ICommand IssueCommand
        {
            get
            {
                if (_issueCommand == null)
                {
                    _issueCommand = new RelayCommand(IssueBillOfMaterial, b => true);
                }
                return _issueCommand;
            }
        }

        private ICommand _importCommand;
        public ICommand ImportCommand
        {
            get
            {
                if (_importCommand == null)
                {
                    // AsyncRelayCommand passes a CancellationToken to ImportPDF, so cancelling the
                    // command ends the awaited delay early.
                    _importCommand = new AsyncRelayCommand(ImportPDF);
                }
                return _importCommand;
            }
        }

        /// <summary>
        /// The default just waits one second while honouring the token; a cancelled token makes the
        /// task end as cancelled.
        /// </summary>
        public virtual async Task ImportPDF(CancellationToken token)
        {
            await Task.Delay(1000, token);
        }

        public virtual void SendInvoice(object parameter)
        {

        }

        public virtual void IssueBillOfMaterial(object obj)
        {
        }

        private ICommand _showSettingUC;
        public ICommand ShowSettingUCCommand
        {
            get
            {
                if (_showSettingUC == null)
                {
                    // Always enabled; runs SettingCall, which hands the parameter to the
                    // subclass's OpenSetting and drops its bool result.
                    _showSettingUC = new RelayCommand(SettingCall, x => true);
                }
                return _showSettingUC;
            }
            set
            {
                SetProperty(ref _showSettingUC, value, "ShowSettingUCCommand");
            }
        }

        private ICommand _showPrintSettingCommand;
        public ICommand ShowPrintSettingCommand
        {
            get
            {
                if (_showPrintSettingCommand == null)
                {
                    _showPrintSettingCommand = new RelayCommand(PrintSettingCall, x => true);
                }
                return _showPrintSettingCommand;
            }
        }

        /// <summary>
        /// Like SettingCall, drops the bool returned by OpenPrintSetting.
        /// </summary>
        private void PrintSettingCall(object obj)
        {
            OpenPrintSetting(obj);
        }

        /// <summary>
        /// Calls Save with the command parameter. Only on success does it raise OnSave with the
        /// current Item, set SaveEdit and close the window; the EWayBill screen stays open after
        /// generating. A failed Save leaves everything unchanged.
        /// </summary>
        private void Validate(object parameter)
        {
            if (Save(parameter))
            {
                if (OnSave != null)
                {
                    OnSave(Item);
                }
                SaveEdit = true;
                if (ItemName != "EWayBill")
                    Close(parameter);
            }
        }

        /// <summary>
        /// Same flow as Validate, but Save receives the marker "SaveNNew" instead of the command
        /// parameter, so the subclass can tell the two apart; Close still gets the original
        /// parameter.
        /// </summary>
        private void ValidateNNew(object parameter)
        {
            if (Save("SaveNNew"))
            {
                if (OnSave != null)
                {
                    OnSave(Item);
                }
                SaveEdit = true;
                if (ItemName != "EWayBill")
                    Close(parameter);
            }
        }

        /// <summary>
        /// Saves with the marker "CreateCopy" and, on success, raises OnSave and shows an info
        /// notification but keeps the window open.
        /// </summary>
        private void ValidateCreateCopy(object parameter)
        {
            if (Save("CreateCopy"))
            {
                if (OnSave != null)
                {
                    OnSave(Item);
                }
                SaveEdit = true;
                NotificationProvider.Info(CommonInfo.Caption, "Copy created.");
            }
        }

        public delegate void SaveDlg(Entity Item);

        public delegate void SaveWithoutNotificationDlg();

        public delegate void CloseDlg();

        private ICommand _closeCommand;

        private bool _IsdatagridForce;

        /// <summary>
        /// Set by ValidateClose and never reset here. After the close button is used, the Closing
        /// handler lets the window close without asking Close again.
        /// </summary>
        private bool cancelClicked;

        public bool IsDataGridForce
        {
            get
            {
                return _IsdatagridForce;
            }
            set
            {
                SetProperty(ref _IsdatagridForce, value, "IsDataGridForce");
            }
        }

        public bool EnableButtons
        {
            get
            {
                return _enableButtons;
            }
            set
            {
                SetProperty(ref _enableButtons, value, "EnableButtons");
            }
        }

        private WindowState _windowState = WindowState.Maximized;

        public WindowState WindowState
        {
            get { return _windowState; }
            set { SetProperty(ref _windowState, value, "WindowState"); }
        }

        /// <summary>
        /// Raised after a successful save, with the saved Item.
        /// </summary>
        public event SaveDlg OnSave;
        public event SaveWithoutNotificationDlg OnSaveWithoutNotification;
        /// <summary>
        /// Raised by ValidateClose before Close runs, and by the protected trigger methods below.
        /// </summary>
        public event CloseDlg OnClose;
        protected void TriggerSaveEvent()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }

        /// <summary>
        /// Lets subclasses raise OnClose without going through CloseCommand; nothing happens when
        /// no handler is attached.
        /// </summary>
        protected void TriggerCloseEvent()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }

        /// <summary>
        /// Must persist Item and return whether it succeeded. The parameter is the command
        /// parameter or the marker "SaveNNew" or "CreateCopy".
        /// </summary>
        protected abstract bool Save(object parameter);
        protected virtual bool SaveCanExecute(object parameter) { return true; }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(ValidateClose, CloseCanExecute);
                }
                return _closeCommand;
            }
            set
            {
                SetProperty(ref _closeCommand, value, "CloseCommand");
            }
        }

        /// <summary>
        /// Marks the close as deliberate, raises OnClose, then calls the subclass's Close; the
        /// result is ignored here, unlike in Closing.
        /// </summary>
        private void ValidateClose(object parameter)
        {
            cancelClicked = true;
            if (OnClose != null)
            {
                OnClose();
            }
            Close(parameter);
        }

        private bool? _CloseWindowFlag;

        /// <summary>
        /// The setter assigns and raises change notification on every set, even for an unchanged
        /// value, unlike SetProperty.
        /// </summary>
        public bool? CloseWindowFlag
        {
            get { return _CloseWindowFlag; }
            set
            {
                _CloseWindowFlag = value;
                this.RaisePropertyChanged("CloseWindowFlag");
            }
        }

        /// <summary>
        /// Each member carries a Description attribute with its display text.
        /// </summary>
        public enum CraditOrCashEnum
        {
            [System.ComponentModel.Description("Cash")]
            Cash = 0,
            [System.ComponentModel.Description("Cradit")]
            Cradit = 1
        }

        protected virtual bool CloseCanExecute(object parameter) { return true; }
        protected abstract bool OpenSetting(object parameter);
        protected virtual bool OpenPrintSetting(object parameter) { return true; }
        protected virtual void Print(object parameter) { }

        /// <summary>
        /// Must close the window or refuse; a false return on the Closing path cancels the window
        /// close.
        /// </summary>
        protected abstract bool Close(object parameter);

        protected virtual void CancelAction(object parameter) { }

        private List<string> _stateList;
        public List<string> StateList
        {
            get { return _stateList; }
            set
            {
                SetProperty(ref _stateList, value, "StateList");
            }
        }


        private bool _isPrintButtonVisible;
        public bool IsPrintButtonVisible
        {
            get
            {
                return _isPrintButtonVisible;
            }
            set
            {
                SetProperty(ref _isPrintButtonVisible, value, "IsPrintButtonVisible");
            }
        }

        private bool _isPrintDupButtonVisible;
        public bool IsPrintDupButtonVisible
        {
            get
            {
                return _isPrintDupButtonVisible;
            }
            set
            {
                SetProperty(ref _isPrintDupButtonVisible, value, "IsPrintDupButtonVisible");
            }
        }

        private bool _isSettingButtonVisible;
        public bool IsSettingButtonVisible
        {
            get
            {
                return _isSettingButtonVisible;
            }
            set
            {
                SetProperty(ref _isSettingButtonVisible, value, "IsSettingButtonVisible");
            }
        }

        private bool _isCreateCopyButtonVisible;

        public bool IsCreateCopyButtonVisible
        {
            get
            {
                return _isCreateCopyButtonVisible;
            }
            set
            {
                SetProperty(ref _isCreateCopyButtonVisible, value, "IsCreateCopyButtonVisible");
            }
        }

        private bool _isEWayBillButtonVisible;
        public bool IsEWayBillButtonVisible
        {
            get
            {
                return _isEWayBillButtonVisible;
            }
            set
            {
                SetProperty(ref _isEWayBillButtonVisible, value, "IsEWayBillButtonVisible");
            }
        }

        private bool _isCancellButtonVisible;
        public bool IsCancellButtonVisible
        {
            get
            {
                return _isCancellButtonVisible;
            }
            set
            {
                SetProperty(ref _isCancellButtonVisible, value, "IsCancellButtonVisible");
            }
        }

        private ICommand _printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    // No can-execute rule, so printing is always enabled; the default Print does
                    // nothing.
                    _printCommand = new RelayCommand(Print);
                }
                return _printCommand;
            }
            set
            {
                SetProperty(ref _printCommand, value, "PrintCommand");
            }
        }

        private ICommand _copyCommand;

        public ICommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    // Always enabled; runs ValidateCreateCopy, which saves a copy without closing.
                    _copyCommand = new RelayCommand(ValidateCreateCopy);
                }
                return _copyCommand;
            }
        }
    }
}
