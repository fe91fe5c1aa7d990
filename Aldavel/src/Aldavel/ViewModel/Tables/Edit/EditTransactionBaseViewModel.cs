/*
 * Base view model for transaction edit screens. It holds the transaction head, receipt number,
 * date, type and totals that derived editors bind to. It implements INotifyDataErrorInfo but never
 * reports an error. Close asks for confirmation only while the edited flag is set, and changing
 * TransactionDate sets that flag. Totals are rounded both when set and when read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EntityLayer;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Aldavel.Model;
using Aldavel.ViewModel;
using Red_Inventory_Management;
using System.Linq;
using Aldavel.Service;
using Aldavel.Utility;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class EditTransactionBaseViewModel : EditItemModel<TransactionHeadListEntity>, INotifyDataErrorInfo
    {
        public CommonLib.ICommonFuncDI _commonFuncDI;
        public GSTRAPI.IFileConfigGst _fileConfigGst;
        public CommonLib.IFileConfig _fileConfig;
        private TransactionHeadListEntity _item;
        public bool _isEdited;
        protected string _receiptNumber;
        private DateTime _transactionDate;
        protected CommonLib.TransactionType _transactionTypes;
        private bool _isEntryDateFocused;
        protected const int TOTAL_BLANK_ROWS = 15;
        private decimal _totalPrice;
        public bool _showTotal;
        public bool _showServicesTotal;
        private decimal _totalDiscount;
        private decimal _totalQuantity;
        /// <summary>
        /// Number of decimal places used to round TotalPrice.
        /// </summary>
        protected int _defaultValueForDecimalPlaces = 2;

        public EditTransactionBaseViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, CommonLib.TransactionType transactionType, CommonLib.ICommonFuncDI commonFuncDI,GSTRAPI.IFileConfigGst fileConfigGst) : base(item, newRecord, itemName, transactionType, commonFuncDI)
        {
            _item = item;
            _commonFuncDI = commonFuncDI;

        }     
        /// <summary>
        /// Validation never fails: HasErrors is always false, GetErrors is always empty, and
        /// ErrorsChanged is never raised here.
        /// </summary>
        public bool HasErrors => false;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Unedited screens close at once. Edited ones close only if the user answers Yes to "Exit
        /// Without Save?"; otherwise this returns false and the screen stays open.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (!_isEdited)
            {
                return CloseFinally(parameter);
            }
            if (MessageBox.Show("Exit Without Save?", Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                return CloseFinally(parameter);
            }
            return false;
        }
        /// <summary>
        /// A Window parameter is closed, and null sets CloseWindowFlag instead. Any other non-null
        /// parameter leaves everything as it is.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window window)
                {
                    window.Close();
                }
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
        /// <summary>
        /// The base cannot save and returns false; derived editors override this.
        /// </summary>
        protected override bool Save(object parameter)
        {
            return false;
        }
        protected void SetIsEditedValue(bool value)
        {
            _isEdited = value;
        }

        public virtual string ReceiptNumber
        {
            get
            {
                return _receiptNumber;
            }
            set
            {
                SetProperty(ref _receiptNumber, value);
            }
        }

        public DateTime TransactionDate
        {
            get { return _transactionDate; }
            set
            {
                SetProperty(ref _transactionDate, value);
                // The screen is marked edited on every assignment, even when the date does not
                // change.
                SetIsEditedValue(true);
            }
        }
        public CommonLib.TransactionType TransactionType
        {
            get
            {
                return _transactionTypes;
            }
            set
            {
                SetProperty(ref _transactionTypes, value);
            }
        }
        public bool IsEntryDateFocused
        {
            get { return _isEntryDateFocused; }
            set
            {
                SetProperty(ref _isEntryDateFocused, value);
            }
        }
        public int DefaultValueForDecimalPlaces
        {
            set
            {
                _defaultValueForDecimalPlaces = value;
            }
            get
            {
                return _defaultValueForDecimalPlaces;
            }
        }
        public decimal TotalPrice
        {
            get
            {
                // Rounded again on read, so a later change to DefaultValueForDecimalPlaces also
                // changes the value returned.
                return Math.Round(_totalPrice, DefaultValueForDecimalPlaces);
            }
            set
            {

                // Math.Round uses banker's rounding, so 12.345 with 2 places is stored as 12.34
                // and 12.355 as 12.36.
                value = Math.Round(value, DefaultValueForDecimalPlaces);
                SetProperty(ref _totalPrice, value);

            }
        }
        public bool ShowTotal
        {
            get { return _showTotal; }
            set
            {
                SetProperty(ref _showTotal, value);
            }
        }
        public bool ShowServicesTotal
        {
            get { return _showServicesTotal; }
            set
            {
                SetProperty(ref _showServicesTotal, value);
            }
        }

        public decimal TotalDiscount
        {

            get
            {
                // Always two decimal places, whatever DefaultValueForDecimalPlaces holds.
                return Math.Round(_totalDiscount, 2);
            }
            set
            {
                value = Math.Round(value, 2);
                SetProperty(ref _totalDiscount, value);
            }
        }
        public decimal TotalQuantity
        {
            get { return _totalQuantity; }
            set
            {
                SetProperty(ref _totalQuantity, value);
            }
        }

    }
       

}
