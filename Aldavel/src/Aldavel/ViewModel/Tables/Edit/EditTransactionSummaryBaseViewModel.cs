/*
 * Holds the shared edit-screen state for a transaction record: the entity, its date, receipt
 * number, type and running totals, with change notifications raised through the base model's
 * SetProperty. Closing depends on the edited flag: an unedited screen closes at once, while an
 * edited one first asks whether to exit without saving. The error-info members always report no
 * errors, so bound validation shows nothing. Price and discount totals are rounded both when set
 * and when read.
 */
using System;
using System.Windows;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using GSTRAPI;
using CommonLib;
using EntityLayer;
using Common;

namespace Aldavel.ViewModel.Tables.Edit
{
    /// <summary>
    /// Base view model - when user taps for editing an Order or an Invoice or a Purchase Order
    /// </summary>
    public class EditTransactionSummaryBaseViewModel : Red_Inventory_Management.Model.EditItemModel<EntityLayer.TransactionSummaryHeadListEntity>, INotifyDataErrorInfo
    {
        #region Private Members

        public CommonLib.ICommonFuncDI _commonFuncDI;
        public IFileConfigGst _fileConfigGst;
        public IFileConfig _fileConfig;
        private TransactionSummaryHeadListEntity _item;
       
        /// <summary>
        /// Closing reads this flag to decide whether to ask for confirmation; the TransactionDate
        /// setter sets it through SetIsEditedValue.
        /// </summary>
        public bool _isEdited;
        protected string _receiptNumber;
        private DateTime _transactionDate;
        protected TransactionSummaryType _transactionTypes;

        private bool _isEntryDateFocused;
        protected const int TOTAL_BLANK_ROWS = 15;
        private decimal _totalPrice;
        public bool _showTotal;
        public bool _showServicesTotal;
        private decimal _totalDiscount;
        private decimal _totalQuantity;
        /// <summary>
        /// Decimal places used only for TotalPrice rounding; TotalDiscount uses a fixed two places.
        /// </summary>
        protected int _defaultValueForDecimalPlaces = 2;
        #endregion

        #region Constructor

        /// <summary>
        /// Forwards the entity, new-record flag and name to the base model, then keeps the entity
        /// and common functions in local fields.
        /// </summary>
        public EditTransactionSummaryBaseViewModel(TransactionSummaryHeadListEntity item, bool newRecord, string itemName,
            TransactionSummaryType transactionType, CommonLib.ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst)
            : base(item, newRecord, itemName, null, commonFuncDI)
        {

            _item = item;
            _commonFuncDI = commonFuncDI;
        }

        #endregion        

        #region INotifyDataErrorInfo members
        /// <summary>
        /// Constant false, and GetErrors returns an empty sequence, so no property is ever flagged
        /// invalid.
        /// </summary>
        public bool HasErrors => false;        
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public IEnumerable GetErrors(string propertyName)
        {
            return Enumerable.Empty<object>();
        }
        #endregion

        #region ICommands & Methods to handle events

        /// <summary>
        /// Closes item
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (_isEdited == false) return CloseFinally(parameter);
            // The && short-circuits, so CloseFinally runs only after Yes; No returns false and the
            // screen stays open.
            return MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes && CloseFinally(parameter);
        }


        private bool CloseFinally(object parameter)
        {
            // A Window argument is closed directly, and null sets CloseWindowFlag instead; any
            // other non-null argument closes nothing but still returns true.
            if (parameter != null)
            {
                if (parameter is Window w) w.Close();
            }
            else
            {
                CloseWindowFlag = true;
            }

            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool Save(object parameter)
        {
            return false;
        }

        #endregion

        protected void SetIsEditedValue(bool value)
        {
            _isEdited = value;
        }

        #region Public Properties

        public virtual string ReceiptNumber
        {
            get { return _receiptNumber; }
            set { SetProperty(ref _receiptNumber, value, nameof(ReceiptNumber)); }
        }

        public DateTime TransactionDate
        {
            get { return _transactionDate; }
            set
            {
                SetProperty(ref _transactionDate, value, nameof(TransactionDate));
                // Marks the record edited even when SetProperty sees no change, so reassigning the
                // same date still triggers the exit prompt.
                SetIsEditedValue(true);
            }
        }

        public TransactionSummaryType TransactionType
        {
            get { return _transactionTypes; }

            set
            {
                SetProperty(ref _transactionTypes, value, nameof(TransactionType));
            }
        }


        public bool IsEntryDateFocused
        {
            get { return _isEntryDateFocused; }
            set { SetProperty(ref _isEntryDateFocused, value, nameof(IsEntryDateFocused)); }
        }

        public int DefaultValueForDecimalPlaces
        {
            get { return _defaultValueForDecimalPlaces; }
            // Raises no change notification, so a new value affects TotalPrice only when it is
            // next read or set.
            set { _defaultValueForDecimalPlaces = value; }
        }

        public decimal TotalPrice
        {
            // Rounds on read as well as on write, so fewer decimal places apply at once; with 2
            // places, 12.345 becomes 12.34 under Math.Round's default to-even midpoint rule.
            get => Math.Round(_totalPrice, _defaultValueForDecimalPlaces);

            set
            {
                value = Math.Round(value, _defaultValueForDecimalPlaces);
                SetProperty(ref _totalPrice, value, nameof(TotalPrice));
            }
        }

        public bool ShowTotal
        {
            get => _showTotal;
            set => SetProperty(ref _showTotal, value, nameof(ShowTotal));
        }

        public bool ShowServicesTotal
        {
            get => _showServicesTotal;
            set => SetProperty(ref _showServicesTotal, value, nameof(ShowServicesTotal));
        }

        public decimal TotalDiscount
        {
            // Fixed at two places, e.g. 3.456 is stored and read as 3.46.
            get => Math.Round(_totalDiscount, 2);

            set
            {
                value = Math.Round(value, 2);
                SetProperty(ref _totalDiscount, value, nameof(TotalDiscount));
            }
        }

        public decimal TotalQuantity
        {
            // Quantity is stored as given, without rounding.
            get => _totalQuantity;
            set => SetProperty(ref _totalQuantity, value, nameof(TotalQuantity));
        }
        #endregion
    }
}
