/*
 * Drives the GSTR1 return screen. The user picks a financial year and, depending on the
 * GSTReturnFrequency setting, a quarter or a month; SetDate turns these into a date range plus the
 * month list and year that the return actions send to IGSTR1API. SwitchMenu first checks those
 * picks. It then builds a fresh B2B, B2CL or B2CS child view model for the range and shows it,
 * steps the open child's grid back, or runs save, reset, file or proceed. _gstr1ViewModel holds
 * the open child, so later date changes and refreshes reload it.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.Interface;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Aldavel.Model;
using TelveVex;
using Item = CommonLib.Item;

namespace Aldavel.ViewModel.GST
{
    public class GSTR1ViewModel : TableGSTModel<TransactionHeadListEntity>
    {
        private GSTR1B2BViewModel _gstr1B2BViewModel;
        private IManagePartners _managePartner;
        private IManageTransactions _manageTransactions;


        /// <summary>
        /// Menu buttons named by the constants below. All start inactive, and SetActiveButton marks
        /// the one matching the chosen section.
        /// </summary>
        private ObservableCollection<Item> _mainMenu = new ObservableCollection<Item>()
        {
            new Item(){ Name =B2B, IsActive = false},
            new Item(){ Name =B2CL, IsActive = false},
            new Item(){ Name =B2CS, IsActive = false},
            new Item(){ Name =VIEW_FILE_GSTR, IsActive = false  },
            new Item(){ Name =BACK, IsActive = false  },
            new Item(){ Name =SAVE_GSTR1 , IsActive = false},
            new Item(){ Name =RESET_GSTR1 , IsActive = false},
            new Item(){ Name =FILE_GSTR1 , IsActive = false },
            new Item(){ Name =PROCEED_TO_FILE_GSTR , IsActive = false }
        };

        public ObservableCollection<Item> MainMenu
        {
            get { return _mainMenu; }
            set { SetProperty(ref _mainMenu, value); }
        }
        /// <summary>
        /// Set once in the constructor from the frequency setting. If the setting matches neither
        /// Quarterly nor Monthly, both flags stay false and SwitchMenu checks only the year.
        /// </summary>
        private bool _isGSTReturnFrequencyQuartery = false;
        public bool IsGSTReturnFrequencyQuartery
        {
            get { return _isGSTReturnFrequencyQuartery; }
            set { SetProperty(ref _isGSTReturnFrequencyQuartery, value); }
        }

        private bool _isGSTReturnFrequencyMonthly = false ;
        public bool IsGSTReturnFrequencyMonthly
        {
            get { return _isGSTReturnFrequencyMonthly; }
            set { SetProperty(ref _isGSTReturnFrequencyMonthly, value); }
        }
        public BindableBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set { SetProperty(ref _currentViewModel, value); }
        }

        private BindableBase _currentViewModel;
        private GSTR1B2CLViewModel _gstr1B2CLViewModel;
        private GSTR1B2CSViewModel _gstr1B2CSViewModel;
        /// <summary>
        /// The child screen now shown, whatever its section. It is null until a section is opened,
        /// so RefreshList and SetDate skip the reload until then.
        /// </summary>
        private IGSTR1ViewModel _gstr1ViewModel;
        private IGSTR1ViewModelHelper _gstr1ViewModelHelper;
        private IUploadGSTR1Service _upoadGSTR1Service;
        private IFileGSTR1Service _fileGSTR1Service;
        private IGSTR1API _gstr1API;

        #region Constant
        private const string B2B = "B2B";
        private const string B2CL = "B2CL";
        private const string B2CS = "B2CS";
        private const string BACK = "Back";
        private const string VIEW_FILE_GSTR = "View File GSTR Data";
        private const string SAVE_GSTR1 = "Save GSTR1";
        private const string RESET_GSTR1 = "Reset GSTR1";
        private const string FILE_GSTR1 = "File GSTR1";
        private const string PROCEED_TO_FILE_GSTR = "Proceed to File" ;
        #endregion

        /// <summary>
        /// Leaves every service, selection list and frequency flag unset.
        /// </summary>
        public GSTR1ViewModel()
        {
            
        }
        /// <summary>
        /// The frequency setting is stored in Common.CommonInfo.GSTReturnFrequency, which SetDate
        /// compares against later. The quarter combo stays disabled until a year is chosen.
        /// </summary>
        public GSTR1ViewModel(IGSTR1API gstr1API,
            IGSTR1ViewModelHelper gstr1ViewModelHelper,
            IUploadGSTR1Service upoadGSTR1Service, IFileGSTR1Service fileGSTR1Service,
            IManagePartners managePartner, IManageTransactions manageTransactions)
        {
            _gstr1API = gstr1API;
            _gstr1ViewModelHelper = gstr1ViewModelHelper;
            _upoadGSTR1Service = upoadGSTR1Service;
            _fileGSTR1Service = fileGSTR1Service;
            Years = CommonFunc.FillFinancialYears();
            Quarters = CommonFunc.FillQuarters();
            _managePartner = managePartner;
            _manageTransactions = manageTransactions;

            Common.CommonInfo.GSTReturnFrequency = Convert.ToString(CommonFunc.ReadSetting("GSTReturnFrequency"));
            IsGSTReturnFrequencyQuartery = Common.CommonInfo.GSTReturnFrequency == GSTReturnFrequencyEnum.Quarterly.ToString();
            IsGSTReturnFrequencyMonthly = Common.CommonInfo.GSTReturnFrequency == GSTReturnFrequencyEnum.Monthly.ToString();
            Periods = CommonFunc.FillPeriodsAllMonth();
            IsQuarterComboEnable = false;
        }


        private ICommand _switchMenuCommand;
        /// <summary>
        /// Created lazily on first read. The command parameter is cast to string and should be one
        /// of the menu name constants.
        /// </summary>
        public ICommand SwitchMenuCommand
        {
            get
            {
                if (_switchMenuCommand == null)
                    _switchMenuCommand = new RelayCommand(param => SwitchMenu(param));
                return _switchMenuCommand;
            }
            set { SetProperty(ref _switchMenuCommand, value); }
        }


        /// <summary>
        /// The year is always required. A quarter is required only under quarterly filing, and a
        /// period only under monthly filing. A failed check shows an error and does nothing else.
        /// </summary>
        private void SwitchMenu(object parameter)
        {
            string menuName = (string)parameter;
            if(SelectedFinancialYear == null)
            {
                NotificationProvider.Error("Error", "Please select Financial Year.");
                return;
            }
            if (IsGSTReturnFrequencyQuartery && SelectedQuarter == null)
            {
                NotificationProvider.Error("Error", "Please select Quarter.");
                return;
            }
            if(IsGSTReturnFrequencyMonthly && SelectedPeriod == null)
            {
                NotificationProvider.Error("Error", "Please select Period.");
                return;
            }
            // Names without a case here, such as VIEW_FILE_GSTR, do nothing once the checks pass.
            switch (menuName)
            {
                case B2B:

                    SetActiveButton(_mainMenu, B2B);
                    
                    // Each visit builds a new child for the current FromDate and ToDate, and its
                    // constructor loads the grid at once. The previous child of that section is
                    // replaced.
                    _gstr1B2BViewModel = new GSTR1B2BViewModel(_gstr1API, FromDate, ToDate, _upoadGSTR1Service, _fileGSTR1Service, _managePartner, _manageTransactions);
                    CurrentViewModel = _gstr1B2BViewModel;
                    _gstr1ViewModel = _gstr1B2BViewModel;
                    break;
                case B2CL:
                    SetActiveButton(_mainMenu, B2CL);
                    _gstr1B2CLViewModel = new GSTR1B2CLViewModel(_gstr1API, FromDate, ToDate, _upoadGSTR1Service, _fileGSTR1Service, _manageTransactions);
                    CurrentViewModel = _gstr1B2CLViewModel;
                    _gstr1ViewModel = _gstr1B2CLViewModel;
                    break;
                case B2CS:
                    SetActiveButton(_mainMenu, B2CS);
                    _gstr1B2CSViewModel = new GSTR1B2CSViewModel(_gstr1API, FromDate, ToDate, _upoadGSTR1Service, _fileGSTR1Service, _manageTransactions);
                    CurrentViewModel = _gstr1B2CSViewModel;
                    _gstr1ViewModel = _gstr1B2CSViewModel;
                    break;
                // Back stays in the current section and moves its grid one level up through
                // GetPreviousGrid. Only the B2B and B2CL sections are handled here.
                case BACK:
                    string currentScreen = GetPreviousScreen();
                    SetActiveButton(_mainMenu, currentScreen);
                    GridType currentGridType;
                    if (currentScreen == B2B && _gstr1B2BViewModel != null)
                    {
                        currentGridType =  _gstr1B2BViewModel.GridType;
                        currentGridType = _gstr1B2BViewModel.GetPreviousGrid(currentGridType);
                        _gstr1B2BViewModel.SetVisibleGrid (currentGridType);
                    }
                    else if (currentScreen == B2CL)
                    {
                        currentGridType = _gstr1B2CLViewModel.GridType;
                        currentGridType = _gstr1B2CLViewModel.GetPreviousGrid(currentGridType);
                        _gstr1B2CLViewModel.SetVisibleGrid(currentGridType);
                    }
                    break;
                case SAVE_GSTR1:
                    Save_GSTR1();
                    break;
                case RESET_GSTR1:
                    Reset_GSTR1();
                    break;
                case FILE_GSTR1:
                    File_GSTR1();
                    break;
                case PROCEED_TO_FILE_GSTR:
                    ProceedToFileGSTR1();
                    break;
            }
        }

        /// <summary>
        /// These actions read selectedMonths and selectedYear, which SetDate fills once a quarter
        /// or period has been applied. The last month in the list names the return period.
        /// </summary>
        private void ProceedToFileGSTR1()
        {
            _gstr1API.ProceedToGSTR1(selectedMonths[selectedMonths.Count - 1], selectedYear);
        }

        private void Reset_GSTR1()
        {
            _gstr1API.ResetGSTR1(selectedMonths[selectedMonths.Count- 1], selectedYear); ;
        }

        /// <summary>
        /// Names the section of the shown child. With no child, or with any other type, it falls
        /// back to B2B.
        /// </summary>
        private string GetPreviousScreen()
        {
            if (CurrentViewModel is GSTR1B2BViewModel)
                return B2B;

            if (CurrentViewModel is GSTR1B2CLViewModel)
                return B2CL;

            if (CurrentViewModel is GSTR1B2CSViewModel)
                return B2CS;
            return B2B;
        }

        /// <summary>
        /// Collects heads from the first day of the first selected month to the last day of the
        /// last one, then files them under the last month and selectedYear. For example, months 4,
        /// 5 and 6 with year 2023 give 30 days for June, so the range runs from 1 April to 30 June
        /// 2023.
        /// </summary>
        private void File_GSTR1()
        {
            int days = DateTime.DaysInMonth(selectedYear, selectedMonths[selectedMonths.Count - 1]);
            DateTime fromDate =  FromDateStart(selectedYear, selectedMonths[0], 1);
            DateTime toDate = ToDateEnd(selectedYear, selectedMonths[selectedMonths.Count - 1], days);
            List<TransactionHeadListEntity> transactionHeadList = _manageTransactions.ListHeadByDateAndTransactionType(fromDate, toDate);
            _gstr1API.FileGSTR1(selectedMonths[selectedMonths.Count - 1], selectedYear, transactionHeadList);
        }

        /// <summary>
        /// Uses the same range as File_GSTR1 but uploads instead. Each message the API leaves in
        /// ErrorMessages is then shown as a separate validation error.
        /// </summary>
        private void Save_GSTR1()
        {
            int days = DateTime.DaysInMonth(selectedYear, selectedMonths[selectedMonths.Count - 1]);
            DateTime fromDate = FromDateStart(selectedYear, selectedMonths[0], 1);
            DateTime toDate = ToDateEnd(selectedYear, selectedMonths[selectedMonths.Count - 1], days);
            List<TransactionHeadListEntity> transactionHeadList =  _manageTransactions.ListHeadByDateAndTransactionType(fromDate, toDate);
            _gstr1API.UploadGSTR1(selectedMonths[selectedMonths.Count - 1], selectedYear, transactionHeadList);
            foreach (var message in _gstr1API.ErrorMessages)
            {
                NotificationProvider.Error("Validation", message);
            }
        }

        /// <summary>
        /// Reloads the open invoice screen for the chosen period.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            _gstr1ViewModel?.ShowGridData(FromDate, ToDate);
        }

        private ObservableCollection<CustomList> _years;
        public ObservableCollection<CustomList> Years
        {
            get { return _years; }
            set { SetProperty(ref _years, value); }
        }

        private CustomList _selectedQuarter;

        /// <summary>
        /// Without a chosen year the new value is rejected with an error and the old one is kept.
        /// Otherwise it is stored and the dates are recomputed.
        /// </summary>
        public CustomList SelectedQuarter   
        {
            get { return _selectedQuarter; }
            set
            {
                if (_selectedFinancialYear ==null)
                {
                    NotificationProvider.Error("Error", "Please select Year first.");
                    return;
                }
                SetProperty(ref _selectedQuarter, value);
                SetDate();
            }
        }

        private CustomList _selectedFinancialYear;
        public CustomList SelectedFinancialYear
        {
            get { return _selectedFinancialYear; }
            set
            {
                // Choosing a year recomputes the dates only when a quarter or month is already
                // picked.
                SetProperty(ref _selectedFinancialYear, value);
                IsQuarterComboEnable = true;
                if (IsGSTReturnFrequencyQuartery ? _selectedQuarter != null : _selectedPeriod != null)
                    SetDate();
            }
        }
        private bool _isQuarterComboEnable ;
        public bool IsQuarterComboEnable
        {
            get { return _isQuarterComboEnable; }
            set { SetProperty(ref _isQuarterComboEnable, value); }
        }

        private CustomList _selectedPeriod;

        /// <summary>
        /// Follows the same rule as SelectedQuarter: a year must be chosen first, and storing a
        /// period recomputes the dates.
        /// </summary>
        public CustomList SelectedPeriod
        {
            get { return _selectedPeriod; }
            set
            {
                if (_selectedFinancialYear == null)
                {
                    NotificationProvider.Error("Error", "Please select Year first.");
                    return;
                }
                SetProperty(ref _selectedPeriod, value);
                SetDate();
            }
        }
        /// <summary>
        /// Filled only by SetDate; they feed the save, reset, file and proceed actions.
        /// </summary>
        private int selectedYear;
        private List<int> selectedMonths;
        /// <summary>
        /// Turns the year plus the quarter or month into FromDate, ToDate, selectedMonths and
        /// selectedYear. It then reloads the open child for the new range.
        /// </summary>
        private void SetDate()
        {
            if (_selectedFinancialYear == null)
                return;
            
            string financialYear = _selectedFinancialYear.DisplayName;
            DateTime fromDate;
            DateTime toDate;
            // The branch follows the stored setting string, not the frequency flags. Any value
            // other than Quarterly takes the monthly path.
            if (Common.CommonInfo.GSTReturnFrequency == GSTReturnFrequencyEnum.Quarterly.ToString())
            {
                // The year is the text before the first dash in the display name. For example, a
                // name of "2023-24" gives 2023.
                int year = Convert.ToInt32(financialYear.Split('-')[0]);
                selectedYear = year;
                // These defaults are needed before the out calls. If the quarter Id is outside 1
                // to 4, the dates stay at the current time and selectedMonths keeps its earlier
                // value.
                fromDate = DateTime.Now;
                toDate = DateTime.Now;
                
                if (_selectedQuarter.Id == 1)
                {
                    selectedMonths = _gstr1ViewModelHelper.FirstQuarter(year, out fromDate, out toDate);
                }
                if (_selectedQuarter.Id == 2)
                {
                    selectedMonths = _gstr1ViewModelHelper.SecondQuarter(year, out fromDate, out toDate);
                }
                if (_selectedQuarter.Id == 3)
                {
                    selectedMonths = _gstr1ViewModelHelper.ThirdQuarter(year, out fromDate, out toDate);
                }
                if (_selectedQuarter.Id == 4)
                {
                    selectedMonths = _gstr1ViewModelHelper.FourthQuarter(year, out fromDate, out toDate);
                    // The fourth quarter is reported under the next calendar year, for example
                    // 2024 for "2023-24".
                    selectedYear = year + 1;
                }
                FromDate = fromDate;
                ToDate = toDate;
            }          
            else
            {
                // Monthly filing: the helper places the chosen month within the financial year,
                // and the calendar year is read back from the start date.
                string selectedMonth = _selectedPeriod.DisplayName;
                selectedMonths = _gstr1ViewModelHelper.SelectSingleMonth(financialYear, selectedMonth,out fromDate, out toDate);
                selectedYear = fromDate.Year;
                FromDate = fromDate;
                ToDate = toDate;
            }
            _gstr1ViewModel?.ShowGridData(FromDate, ToDate);
        }

        /// <summary>
        /// Builds a timestamp on the given day at the configured closing hour and minute.
        /// </summary>
        private static DateTime ToDateEnd(int yearCur, int month, int day)
        {
            DateTime mydt = new DateTime(yearCur, month, 1);
            string mon = mydt.ToString("MMM", CultureInfo.InvariantCulture);
            DateTime toDate = new DateTime(yearCur, month, day, Common.CommonInfo.TO_DATE_HOUR, Common.CommonInfo.TO_DATE_MINUTE, 24);
            return toDate;
        }

        /// <summary>
        /// Builds a timestamp on the given day at the configured opening hour and minute.
        /// </summary>
        private static DateTime FromDateStart(int yearCur, int month, int day)
        {
            DateTime fromDate = new DateTime(yearCur, month, day, Common.CommonInfo.FROM_DATE_HOUR, Common.CommonInfo.FROM_DATE_MINUTE, 24);
            return fromDate;
        }
        private ObservableCollection<CustomList> _quarters;
        public ObservableCollection<CustomList> Quarters
        {
            get { return _quarters; }
            set { SetProperty(ref _quarters, value); }
        }

        private ObservableCollection<CustomList> _periods;
        public ObservableCollection<CustomList> Periods
        {
            get { return _periods; }
            set { SetProperty(ref _periods, value); }
        }

        /// <summary>
        /// Items whose Name equals the given name become active, and every other item becomes
        /// inactive. MainMenu is then reassigned from the updated list.
        /// </summary>
        private void SetActiveButton(ObservableCollection<Item> itemList, string activeButtonName)
        {
            foreach (var item in itemList)
            {
                if (item.Name == activeButtonName)
                {
                    item.IsActive = true;
                }
                else
                {
                    item.IsActive = false;
                }
            }
            MainMenu = CommonFunc.ConvertListToObservableCollection(itemList);
        }
    }
}
