/*
 * Base view model for search screens. Derived classes supply the close, select, send, add, edit
 * and filter actions, and this class wraps them in RelayCommands built on first read, next to the
 * search text, date range and visibility switches the view binds to. Setting SearchText restarts a
 * one-second one-shot timer, so FilterItems runs once on a thread-pool thread after typing stops.
 * The transaction-type constructor turns on the date-range button and the item filters, and the
 * parameterless one hides the date-range and minimize buttons. CloseWindow changes CloseWindowFlag
 * later on the UI dispatcher, so a bound view can react to it.
 */
using CommonLib;
using CommunityToolkit.Mvvm.ComponentModel;
using PagingControlProject.Custom_Control;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Red_Inventory_Management.Model
{
    public abstract class SearchModel<Entity> : ListModel<Entity>
    {
        bool _isGSTScreen;

        /// <summary>
        /// Used by screens without a transaction type. Unlike the transaction-type constructor, it
        /// leaves ShowItemsSalePurchaseOnly and ShowItemsForTransactionOnly false.
        /// </summary>
        public SearchModel()
        {

            IsDateRangeButtonVisible = false;

            HasMinimizeButton = false;
        }
        public SearchModel(bool isGstScreen)
        {

        }




        #region Public Properties

        public string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        public string _screenName;

        public string ScreenName
        {
            get { return _screenName; }
            set { SetProperty(ref _screenName, value); }
        }


        private ICommand _closeCommand;
        /// <summary>
        /// Built on first read. Executing it calls ValidateClose, which hands the parameter to the
        /// derived Close, and CanExecute asks CloseCanExecute, which returns true unless
        /// overridden. A command assigned through the setter replaces it and raises change
        /// notification.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                //initializing the command
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(
                        param => ValidateClose(param),
                        param => this.CloseCanExecute(param)
                    );
                }
                return _closeCommand;
            }
            set
            {
                SetProperty(ref _closeCommand, value);
            }
        }


        private ICommand _showSettingUCCommand;
        /// <summary>
        /// Always enabled and read-only. It runs OpenSetting, which does nothing unless a derived
        /// screen overrides it.
        /// </summary>
        public ICommand ShowSettingUCCommand
        {
            get
            {
                if (_showSettingUCCommand == null)
                {
                    _showSettingUCCommand = new RelayCommand(param => OpenSetting(param),
                                                             param => true);
                }

                return _showSettingUCCommand;


            }
        }
        public virtual void OpenSetting(object parameter)
        {

        }


        /// <summary>
        /// The bool returned by Close is not looked at here.
        /// </summary>
        private void ValidateClose(object parameter)
        {
            Close(parameter);
        }


        private bool _isSearchBoxFocused;

        /// <summary>
        /// Only set to true in this class, by SetFocusSearchBox when a typed key is not Up, Down or
        /// Enter.
        /// </summary>
        public bool IsSearchBoxFocused
        {
            get { return _isSearchBoxFocused; }
            set { SetProperty(ref _isSearchBoxFocused, value); }
        }

        private bool _hasMinimizeButton;

        public bool HasMinimizeButton
        {
            get { return _hasMinimizeButton; }
            set
            {
                SetProperty(ref _hasMinimizeButton, value);
            }
        }

        #endregion
        protected abstract bool Close(object parameter);
        protected virtual bool CloseCanExecute(object parameter)
        {
            return true;
        }

        private string _titleText;

        public string TitleText
        {
            get { return _titleText; }
        }
        public string OkButtonText
        {
            get
            {
                return "Ok ";
            }
        }


        /// <summary>
        /// Every transaction type turns on the date-range button and ShowItemsForTransactionOnly.
        /// HasMinimizeButton stays at its default of false.
        /// </summary>
        public SearchModel(TransactionType transactionType) //constructor
        {

            _transactionTypes = transactionType;

            IsDateRangeButtonVisible = true;

            if (transactionType == TransactionType.Purchase || transactionType == TransactionType.Sale)
            {
                ShowItemsSalePurchaseOnly = true;
            } // If the user Clicks on Sale/purchase all polues will be true of all items ccomplete invetory  

            ShowItemsForTransactionOnly = true;
        }



        private bool _refresh;
        /// <summary>
        /// Toggles Refresh rather than setting it to true, so each call is a real change of value
        /// and listeners of Refresh are notified every time, not only the first.
        /// </summary>
        public void RefreshUserControlList()
        {
            Refresh = !Refresh;
        }
        public ICommand ViewModelCommand { get; set; }
        public bool Refresh
        {
            get { return _refresh; }
            set
            {
                SetProperty(ref _refresh, value);
            }
        }
        private ICommand _selectItemCommand;

        /// <summary>
        /// Runs the derived SelectItem, as SelectedItemCommand does. The two are separate
        /// instances, so replacing one through its setter leaves the other in place.
        /// </summary>
        public ICommand SelectItemCommand
        {
            //when you select the Item  code and press enter -> We need toh ave the item details
            get
            {

                if (_selectItemCommand == null)
                {
                    _selectItemCommand = new RelayCommand(param => SelectItem(param),
                                                       param => true);

                }
                return _selectItemCommand;
            }
            set
            {
                SetProperty(ref _selectItemCommand, value);
            }
        }

        private ICommand _sendSelectedItemCommand;

        /// <summary>
        /// Enabled while SendSelectedItemCanExecute returns true, which it always does unless a
        /// derived screen overrides it.
        /// </summary>
        public ICommand SendSelectedItemCommand
        {
            get
            {

                if (_sendSelectedItemCommand == null)
                {
                    _sendSelectedItemCommand = new RelayCommand(param => SendSelectedItem(param),
                                                       param => SendSelectedItemCanExecute(param));
                }
                return _sendSelectedItemCommand;
            }
            set
            {
                SetProperty(ref _sendSelectedItemCommand, value);
            }
        }




        private ICommand _setFocusSearchBoxCommand;

        /// <summary>
        /// Shares SendSelectedItemCanExecute as its can-execute test, so a screen that disables
        /// sending also stops keys from focusing the search box.
        /// </summary>
        public ICommand SetFocusSearchBoxCommand
        {
            get
            {

                if (_setFocusSearchBoxCommand == null)
                {
                    _setFocusSearchBoxCommand = new RelayCommand(param => SetFocusSearchBox(param),
                                                       param => SendSelectedItemCanExecute(param));
                }
                return _setFocusSearchBoxCommand;
            }
            set
            {
                SetProperty(ref _setFocusSearchBoxCommand, value);
            }
        }




        protected abstract void SendSelectedItem(object parameter);

        private ICommand _selectedItemCommand;
        public ICommand SelectedItemCommand
        {

            get
            {
                if (_selectedItemCommand == null)
                {
                    _selectedItemCommand = new RelayCommand(param => SelectItem(param),
                                                       param => true);
                }
                return _selectedItemCommand;
            }
            set
            {
                SetProperty(ref _selectedItemCommand, value);
            }
        }


        private TransactionType _transactionTypes;

        /// <summary>
        /// Unlike the other properties, the setter stores the value without raising change
        /// notification, so a bound view does not see later changes.
        /// </summary>
        public TransactionType TransactionTypes
        {
            get { return _transactionTypes; }

            set { _transactionTypes = value; }
        }


        private ICommand _openEditWindowCommand;
        public ICommand OpenEditWindowCommand
        {
            get
            {
                if (_openEditWindowCommand == null)
                {
                    _openEditWindowCommand = new RelayCommand(s => OpenEditWindow(s), s => true);
                }
                return _openEditWindowCommand;
            }
            set
            {
                SetProperty(ref _openEditWindowCommand, value);
            }
        }

        protected abstract void OpenEditWindow(object parameter);

        private ICommand _openAddWindowCommand;
        public ICommand OpenAddWindowCommand
        {
            get
            {
                if (_openAddWindowCommand == null)
                {
                    _openAddWindowCommand = new RelayCommand(s => OpenAddWindow(s), s => true);
                }
                return _openAddWindowCommand;
            }
            set
            {
                SetProperty(ref _openAddWindowCommand, value);
            }
        }

        protected abstract void OpenAddWindow(object parameter);

        protected abstract void SelectItem(object parameter);


        private ICommand _selectedUpItemCommand;

        /// <summary>
        /// Executing it calls the derived SelectUpItem; it is always enabled.
        /// </summary>
        public ICommand SelectedUpItemCommand
        {
            get
            {
                if (_selectedUpItemCommand == null)
                {
                    _selectedUpItemCommand = new RelayCommand(param => SelectUpItem(param),
                                                       param => true);
                }
                return _selectedUpItemCommand;
            }
            set
            {
                SetProperty(ref _selectedUpItemCommand, value);
            }
        }

        protected abstract void SelectUpItem(object parameter);





        //Timer used tio delay the typing -> Saving from each Key and also helps to Stop the App hanging when we type after Filtering -> Helps in filtering after we finish typing 
        private System.Threading.Timer _timerSearch;
        private string _searchText;



        /// <summary>
        /// Each assignment disposes the pending timer and makes a new one-shot timer that carries
        /// the typed text as its state. Example: typing a and then ab within a second disposes the
        /// a timer before it fires, so FilterItems runs once, a second after the last key, with ab.
        /// A callback that is already running is not stopped by Dispose.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _timerSearch?.Dispose();
                // The timer is created with an infinite due time and started by Change on the next
                // line, so the field already holds this timer before its callback can run.
                _timerSearch = new System.Threading.Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                _timerSearch.Change(1000, Timeout.Infinite);
                SetProperty(ref _searchText, value);
            }
        }

        private bool _isDateRangeButtonVisible;

        public bool IsDateRangeButtonVisible
        {
            get { return _isDateRangeButtonVisible; }
            set { SetProperty(ref _isDateRangeButtonVisible, value); }
        }
        /// <summary>
        /// The initial value, now plus one day, is stored directly and does not pass through the
        /// setter's GetDateTime1159PM step.
        /// </summary>
        public DateTime _toDate = DateTime.Now.AddDays(1);

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {

                // The value goes through CommonFunc.GetDateTime1159PM before it is stored, so the
                // stored ToDate is that call's result, not the picked value.
                value = CommonFunc.GetDateTime1159PM(value);
                SetProperty(ref _toDate, value);
            }

        }

        /// <summary>
        /// The starting value (now minus one month) keeps its time of day. When set, FromDate is
        /// moved to the start of its day.
        /// </summary>
        public DateTime _fromDate = DateTime.Now.AddMonths(-1);

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                value = value.Date;
                SetProperty(ref _fromDate, value);
            }

        }

        protected abstract void AddNew(object parameter);

        private bool _showItemsForSalePurchaseOnly;

        /// <summary>
        /// Set to true by the transaction-type constructor, for Purchase and Sale only.
        /// </summary>
        public bool ShowItemsSalePurchaseOnly
        {
            get { return _showItemsForSalePurchaseOnly; }
            set { SetProperty(ref _showItemsForSalePurchaseOnly, value); }
        }

        private bool _showItemsForTransactionOnly;

        public bool ShowItemsForTransactionOnly
        {
            get { return _showItemsForTransactionOnly; }
            set { SetProperty(ref _showItemsForTransactionOnly, value); }
        }

        /// <summary>
        /// Called by the search timer with the search text as its parameter, on a thread-pool
        /// thread rather than the UI thread. A derived filter that changes bound collections has to
        /// get back to the dispatcher to do so.
        /// </summary>
        protected abstract void FilterItems(object parameter);

        /// <summary>
        /// The parameter's text must name a Key member, such as A or Down. Other text makes
        /// Enum.Parse throw, and a null parameter throws on ToString. Up, Down and Enter are passed
        /// over, and any other key sets IsSearchBoxFocused.
        /// </summary>
        private void SetFocusSearchBox(object parameter)
        {
            Key k = (Key)Enum.Parse(typeof(Key), parameter.ToString());

            switch (k)
            {


                case Key.Up:
                case Key.Down:
                case Key.Enter:
                    break;

                default:
                    IsSearchBoxFocused = true;
                    break;
            }
        }
        protected virtual bool SendSelectedItemCanExecute(object parameter)
        {
            return true;
        }


        private bool? _CloseWindowFlag;
        /// <summary>
        /// Starts as null. Successive CloseWindow calls move it from null to true, then true to
        /// false to true, so the value differs on every call, and the setter raises PropertyChanged
        /// even without a change.
        /// </summary>
        public bool? CloseWindowFlag
        {
            get { return _CloseWindowFlag; }
            set
            {
                _CloseWindowFlag = value;
                RaisePropertyChanged("CloseWindowFlag");
            }
        }


        /// <summary>
        /// The flag change is queued on the application dispatcher at Background priority. It runs
        /// on the UI thread after higher-priority work, and this method returns before it happens.
        /// </summary>
        public virtual void CloseWindow(bool? result = true)
        {
            Application.Current.Dispatcher.BeginInvoke(
         DispatcherPriority.Background,
         new Action(() =>
             CloseWindowFlag = (CloseWindowFlag.HasValue) ? !CloseWindowFlag : true)
     );
        }

    }
}
