/*
 * Base view model for GST table screens that holds a Refresh flag, the delayed search text and a
 * date range, and leaves filtering to derived classes. Setting SearchText restarts a one-second
 * one-shot timer, so FilterItems runs once, on a thread-pool thread, after typing stops. Each
 * change to either date calls FilterDateRange with both dates. RefreshUserControlList toggles
 * Refresh, so every call is a change that listeners see.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Red_Inventory_Management.Model
{
    public abstract class TableGSTModel<Entity> : ListModel<Entity>
        {
        bool _isGSTScreen;

        public TableGSTModel()
        {
        }

        public TableGSTModel(bool isGstScreen)
        {

        }



        CommonLib.TransactionType _transactionType;

        public void RefreshUserControlList()
        {
            Refresh = !Refresh;
        }
        public ICommand ViewModelCommand { get; set; }

        public TableGSTModel(CommonLib.TransactionType transactionType)
        {
        }
        private bool _refresh;
        public bool Refresh
        {
            get { return _refresh; }
            set
            {
                SetProperty(ref _refresh, value);
            }
        }

        //Timer used tio delay the typing -> Saving from each Key and also helps to Stop the App hanging when we type after Filtering -> Helps in filtering after we finish typing 
        private System.Threading.Timer _timerSearch;
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _timerSearch?.Dispose();
                _timerSearch = new System.Threading.Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                _timerSearch.Change(1000, Timeout.Infinite);
                SetProperty(ref _searchText, value);
            }
        }
        public DateTime _toDate;

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                SetProperty(ref _toDate, value);

                // Passes both fields, so the other date is whichever value was last set. Both
                // fields start at DateTime.MinValue, so the first call gets one date still at that
                // value.
                FilterDateRange(_fromDate, _toDate);
            }

        }

        public DateTime _fromDate;

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                SetProperty(ref _fromDate, value);

                FilterDateRange(_fromDate, _toDate);
            }

        }

        protected virtual void FilterItems(object parameter)
        {

        }

        protected virtual void FilterDateRange(DateTime fromDate, DateTime toDate)
        {

        }


    }
}
