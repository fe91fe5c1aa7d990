/*
 * Backs an editor for one balance-sheet entry. Assigning BalanceSheetItem copies the row's values
 * into bindable text, date and selection properties, and the user edits those rather than the row.
 * Saving checks the account name and amount, writes the edits back into that same
 * BalanceSheetItem, and raises OnSave with this view model. Deleting raises OnDelete and then
 * closes. BalanceSheetItem must be assigned before Save runs, because SaveEntry writes into it
 * directly.
 */
using CommonLib;
using DataLayer;
using EntityLayer.TableEntity;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows;

namespace Aldavel.ViewModel.BalanceSheet
{
    public class BalanceSheetEntryViewModel : EditItemModel<BalanceSheetEntity>
    {
        private BalanceSheetItem _balanceSheetItem;
        private string _selectedAccountType;
        private string _selectedSubCategory;
        private string _accountName;
        private string _id;
        private string _description;
        public ICommand _deleteCommand = null;
        /// <summary>
        /// Filled in the constructor from the BalanceSheetAccountType enum descriptions.
        /// SelectedAccountType holds one of these strings.
        /// </summary>
        public List<string> AccountTypes { get; } = new List<string>();
        private List<string> _subCategories = new List<string>();
        /// <summary>
        /// Kept as text so the box can be empty or partly typed. It is parsed into a decimal only
        /// when saving.
        /// </summary>
        private string _amount = "";
        private DateTime _asOfDate = DateTime.Today;

        public BalanceSheetItem BalanceSheetItem
        {
            get { return _balanceSheetItem; }
            set
            {
                _balanceSheetItem = value;
                if (_balanceSheetItem != null)
                {
                    // A zero amount shows as an empty box rather than "0"; any other value uses
                    // decimal.ToString.
                    Amount = _balanceSheetItem.Amount == decimal.Zero ? "" : _balanceSheetItem.Amount.ToString();
                    // This runs before SelectedSubCategory is assigned, so the subcategory is set
                    // after its setter has reloaded SubCategories.
                    SelectedAccountType = _balanceSheetItem.AccountType.ToString();
                    SelectedSubCategory = _balanceSheetItem.SubCategory;
                    // If the stored date does not match DATE_FORMAT exactly, TryParseExact returns
                    // false, and AsOfDate receives DateTime.MinValue.
                    DateTime.TryParseExact(_balanceSheetItem.Date, CommonLib.Constant.DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateTimeResult);
                    AsOfDate = dateTimeResult;
                    AccountName = _balanceSheetItem.AccountName;
                    Id = _balanceSheetItem.Id;
                }
            }
        }

        public List<string> SubCategories
        {
            get { return _subCategories; }
            set
            {
                _subCategories = value;
                OnPropertyChanged("SubCategories");
            }
        }

        public string SelectedAccountType
        {
            get { return _selectedAccountType; }
            set
            {
                _selectedAccountType = value;
                UpdateSubCategories();
                OnPropertyChanged("SelectedAccountType");
                // IsCategoryEnabled has no backing field, so its change is announced here for
                // bindings to read it again.
                OnPropertyChanged("IsCategoryEnabled");
            }
        }

        public string SelectedSubCategory
        {
            get { return _selectedSubCategory; }
            set
            {
                SetProperty(ref _selectedSubCategory, value);
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                OnPropertyChanged("AccountName");
            }
        }

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Amount
        {
            get { return _amount; }
            set
            {
                SetProperty(ref _amount, value);
                // The text is stored even when it is invalid. The notification only informs the
                // user, and SaveEntry checks the amount again.
                if (!CommonLib.CommonFunc.IsValidDecimal(_amount, out decimal amount))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please provide valid decimal value for amount.");
                }
            }
        }
        public DateTime AsOfDate
        {
            get { return _asOfDate; }
            set
            {
                _asOfDate = value;
                OnPropertyChanged("AsOfDate");
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public bool IsCategoryEnabled
        {
            get
            {
                return true;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Created once and reused. Its can-execute always returns true.
                    _deleteCommand = new RelayCommand(param => DeleteRow(param), param => true);
                }
                return _deleteCommand;
            }
        }

        private void DeleteRow(object obj)
        {
            // Listeners receive this view model, not the row, and can reach the row through its
            // BalanceSheetItem property.
            if (OnDelete != null)
            {
                OnDelete(this);
            }
            // A null parameter makes CloseFinally set CloseWindowFlag instead of closing a Window.
            Close(null);
        }

        public BalanceSheetEntryViewModel() : base(null)
        {
            AccountTypes = CommonFunc.GetEnumDescriptions(typeof(BalanceSheetAccountType));

            SubCategories = CommonFunc.GetEnumDescriptions(typeof(SubCategry));
        }

        private void UpdateSubCategories()
        {
            SubCategories = CommonFunc.GetEnumDescriptions(typeof(SubCategry));
        }

        private void SaveEntry()
        {
            // Whitespace-only names count as missing. Nothing is written back to the row when any
            // check fails.
            if (string.IsNullOrWhiteSpace(AccountName))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter an account name");
                return;
            }
            // An empty amount or one that does not parse as a decimal is rejected here.
            if (string.IsNullOrEmpty(Amount) || !decimal.TryParse(Amount, out _))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Amount must be greater than zero");
                return;
            }

            // From here on the edits are copied into the row in place. The date goes back in the
            // same DATE_FORMAT the setter parses.
            _balanceSheetItem.Date = AsOfDate.ToString(CommonLib.Constant.DATE_FORMAT);
            _balanceSheetItem.AccountName = _accountName;

            // If the selected text does not parse as a BalanceSheetAccountType, the row keeps its
            // previous AccountType.
            if (Enum.TryParse(typeof(BalanceSheetAccountType), _selectedAccountType, out object balanceSheetAccountType))
            {
                _balanceSheetItem.AccountType = (BalanceSheetAccountType)balanceSheetAccountType;
            }

            // This parse cannot fail, because the check above already rejected such input.
            // Assigning the row's Amount also raises its OnUpdate.
            decimal.TryParse(_amount, out decimal amount);
            _balanceSheetItem.Amount = amount;

            _balanceSheetItem.SubCategory = _selectedSubCategory;
            // Invoke the OnSave event
            if (OnSave != null)
            {
                OnSave(this);
            }


        }

        private void Cancel()
        {
        }
        public delegate void SaveDlg(BalanceSheetEntryViewModel balanceSheetEntryViewModel);
        public event SaveDlg OnSave;
        public event SaveDlg OnDelete;

        /// <summary>
        /// SaveEntry shows its own messages, and the result is true whether or not the entry was
        /// saved.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SaveEntry();
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        private bool CloseFinally(object parameter)
        {
            SettingVisibility = Visibility.Visible;
            // A Window passed as the parameter is closed directly; otherwise CloseWindowFlag is
            // set.
            if (parameter != null)
            {
                ((Window)parameter).Close();
            }
            else
                CloseWindowFlag = true;
            return true;
        }
    }
}
