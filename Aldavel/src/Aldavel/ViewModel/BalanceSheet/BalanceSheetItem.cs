/*
 * Represents one balance-sheet row. AccountName, Date and Amount notify through SetProperty, and
 * changing Amount also raises OnUpdate. The delete command removes nothing itself; it hands its
 * parameter to OnDelete.
 */
using CommonLib;
using Red_Inventory_Management.Model;
using System;
using System.Windows.Input;

namespace Aldavel.ViewModel.BalanceSheet
{
    public class BalanceSheetItem : BindableBase
    {
        public delegate void DeleteDelg(BalanceSheetItem balanceSheetItem);
        public event DeleteDelg OnDelete;
        public delegate void UpdateDelg();
        public event UpdateDelg OnUpdate;
        private string _accountName;
        /// <summary>
        /// New rows default to the current date, stored as text in DATE_FORMAT.
        /// </summary>
        private string _date = DateTime.Now.ToString(Constant.DATE_FORMAT);
        private decimal _amount;
        private ICommand _deleteRowCommand;
        public string Id { get; set; }
        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }

        public string Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public decimal Amount
        {
            get => _amount;
            set
            {
                SetProperty(ref _amount, value);
                // Raised after every assignment, even when the value is unchanged.
                OnUpdate?.Invoke();
            }
        }

        public ICommand DeleteRowCommand
        {
            get
            {
                if (_deleteRowCommand == null)
                    _deleteRowCommand = new RelayCommand(param => DeleteRow(param), param => true);
                return _deleteRowCommand;
            }
        }

        private void DeleteRow(object obj)
        {
            // The command parameter is passed rather than this row. A parameter that is not a
            // BalanceSheetItem arrives as null.
            OnDelete?.Invoke(obj as BalanceSheetItem);
        }
        public BalanceSheetAccountType AccountType { get; set; }
        public string SubCategory { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
