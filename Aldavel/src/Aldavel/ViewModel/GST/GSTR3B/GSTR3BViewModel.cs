/*
 * Drives the GSTR-3B return screen. The user picks a financial year and then a quarter or a month,
 * depending on the saved GST return frequency. Four menu entries upload, reset, file, or proceed
 * to file that period through the GSTR-3B API. Each of the three selection setters recomputes the
 * months, the from/to dates and the calendar year through SetDate, which leaves the quarter and
 * month arithmetic to the GSTR-1 helper. SwitchMenu checks the selections before it dispatches by
 * menu name. Upload and file also send the transaction heads for the period and then show the
 * API's error messages.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using CommunityToolkit.Mvvm.ComponentModel;
using EntityLayer;
using GSTRAPI.GSTR3B;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Controls;
using Aldavel.Model;
using TelveVex;
using Item = CommonLib.Item;

namespace Aldavel.ViewModel.GST.GSTR3B;

public partial class GSTR3BViewModel : BindableBase
{
	private IManageTransactions _manageTransactions;

	/// <summary>
	/// Each constant is both the Name of one MainMenu item and a case label in SwitchMenu. A
	/// command parameter must match one exactly to be dispatched.
	/// </summary>
	private const string UPLOAD_GSTR3B = "Upload GSTR3B";
	private const string RESET_GSTR3B = "Reset GSTR3B";
	private const string FILE_GSTR3B = "File GSTR3B";
	private const string PROCEED_TO_FILE_GSTR = "Proceed to File";
	private IGSTR1ViewModelHelper _gstr1ViewModelHelper;
	private IGSTR3BAPI _gstr3BAPI;
	private ObservableCollection<CustomList> _periods;
	private ObservableCollection<CustomList> _quarters;
	private ObservableCollection<CustomList> _years;
	private CustomList _selectedQuarter;
	private CustomList _selectedFinancialYear;
	private CustomList _selectedPeriod;
	/// <summary>
	/// The calendar year sent to the API. SetDate writes it and leaves 0 when no year is selected.
	/// </summary>
	private int selectedYear;
	/// <summary>
	/// The months of the chosen period, as returned by the helper. The action methods read the
	/// first and the last entry.
	/// </summary>
	private List<int> _selectedMonths;
	public DateTime _toDate;
	public DateTime _fromDate;
	private ICommand _switchMenuCommand;
	private bool _isGSTReturnFrequencyQuartery;
	private bool _isGSTReturnFrequencyMonthly;

	private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	private ObservableCollection<Item> _mainMenu = new ObservableCollection<Item>()
	{
		new Item()
		{
			Name = UPLOAD_GSTR3B,
			IsActive = false
		},
		new Item()
		{
			Name = RESET_GSTR3B,
			IsActive = false
		},
		new Item()
		{
			Name = FILE_GSTR3B,
			IsActive = false
		},
		new Item()
		{
			Name = PROCEED_TO_FILE_GSTR,
			IsActive = false
		}
	};
	/// <summary>
	/// If any step throws, only the stack trace is logged, and the view model is kept with whatever
	/// was set before the failure.
	/// </summary>
	public GSTR3BViewModel(IGSTR1ViewModelHelper gstr1ViewModelHelper, IGSTR3BAPI gstr3BAPI, IManageTransactions manageTransactions)
	{
		try
		{
			_manageTransactions = manageTransactions;
			_gstr1ViewModelHelper = gstr1ViewModelHelper;
			_gstr3BAPI = gstr3BAPI;
			Years = CommonLib.CommonFunc.FillFinancialYears();
			Quarters = CommonLib.CommonFunc.FillQuarters();
			// The frequency is stored in the shared CommonInfo, which SetDate reads on every
			// recalculation.
			CommonInfo.GSTReturnFrequency = Convert.ToString(CommonLib.CommonFunc.ReadSetting("GSTReturnFrequency"));

			// If the setting matches neither enum name, both flags are false and SwitchMenu checks
			// only the year.
			IsGSTReturnFrequencyQuartery = CommonInfo.GSTReturnFrequency == CommonLib.GSTReturnFrequencyEnum.Quarterly.ToString();
			IsGSTReturnFrequencyMonthly = CommonInfo.GSTReturnFrequency == CommonLib.GSTReturnFrequencyEnum.Monthly.ToString();
			Periods = CommonLib.CommonFunc.FillPeriodsAllMonth();
		}
		catch (Exception ex)
		{
			log.Error(ex.StackTrace);
		}
		
	}
	public ObservableCollection<CustomList> Periods { get => _periods; set => SetProperty(ref _periods, value); }
	public ObservableCollection<CustomList> Quarters { get => _quarters; set => SetProperty(ref _quarters, value); }
	public ObservableCollection<Item> MainMenu { get => _mainMenu; set => SetProperty(ref _mainMenu, value); }
	public ObservableCollection<CustomList> Years { get => _years; set => SetProperty(ref _years, value); }
	/// <summary>
	/// Each setter recalculates straight away. Choosing a quarter before a year therefore shows
	/// "Please select Year first." and leaves the months empty.
	/// </summary>
	public CustomList SelectedQuarter
	{
		get => _selectedQuarter;
		set
		{
			SetProperty(ref _selectedQuarter, value);
			DateTime fromDate, toDate;
			_selectedMonths = SetDate(out fromDate, out toDate, out selectedYear, _selectedFinancialYear).ToList();
			FromDate = fromDate;
			ToDate = toDate;
		}
	}
	public CustomList SelectedFinancialYear
	{
		get => _selectedFinancialYear;
		set
		{
			SetProperty(ref _selectedFinancialYear, value);
			DateTime fromDate, toDate;
			_selectedMonths = SetDate(out fromDate, out toDate, out selectedYear, _selectedFinancialYear).ToList();
			FromDate = fromDate;
			ToDate = toDate;
		}
	}
	public CustomList SelectedPeriod
	{
		get => _selectedPeriod;
		set
		{
			SetProperty(ref _selectedPeriod, value);
			DateTime fromDate, toDate;
			_selectedMonths = SetDate(out fromDate, out toDate, out selectedYear, _selectedFinancialYear).ToList();
			FromDate = fromDate;
			ToDate = toDate;
		}
	}
	public DateTime ToDate
	{
		get => _toDate;
		set
		{
			SetProperty(ref _toDate, value);
		}
	}
	public DateTime FromDate
	{
		get => _fromDate;
		set
		{
			SetProperty(ref _fromDate, value);
		}
	}

	/// <summary>
	/// Returns the months and sets the dates and year. From/to default to now and the year to 0. In
	/// quarterly mode, quarter Ids 1 to 4 pick a helper method, and any other or missing quarter
	/// returns no months. Any frequency other than quarterly is treated as monthly, using the year
	/// and month display names.
	/// </summary>
	private ICollection<int> SetDate(out DateTime fromDate, out DateTime toDate, out int selectedYear, CustomList selectedFinancialYear)
	{
		List<int> selectedMonths = [];
		string? displayYear = selectedFinancialYear?.DisplayName;
		fromDate = DateTime.Now;
		toDate = DateTime.Now;
		selectedYear = 0;
		if (selectedFinancialYear == null)
		{
			NotificationProvider.Error("Error", "Please select Year first.");
			return new List<int>();
		}
		if (CommonInfo.GSTReturnFrequency == CommonLib.GSTReturnFrequencyEnum.Quarterly.ToString())
		{
			// The year is the text before the first hyphen: "2023-24" gives 2023, and quarter 4
			// then reports 2024. Convert.ToInt32 throws FormatException when that text is not a
			// number.
			int year = Convert.ToInt32(displayYear.Split('-')[0]);
			selectedYear = year;
			fromDate = DateTime.Now;
			toDate = DateTime.Now;
			if (_selectedQuarter?.Id == 1)
			{
				selectedMonths = _gstr1ViewModelHelper.FirstQuarter(year, out fromDate, out toDate);
			}
			if (_selectedQuarter?.Id == 2)
			{
				selectedMonths = _gstr1ViewModelHelper.SecondQuarter(year, out fromDate, out toDate);
			}
			if (_selectedQuarter?.Id == 3)
			{
				selectedMonths = _gstr1ViewModelHelper.ThirdQuarter(year, out fromDate, out toDate);
			}
			if (_selectedQuarter?.Id == 4)
			{
				selectedMonths = _gstr1ViewModelHelper.FourthQuarter(year, out fromDate, out toDate);
				selectedYear = year + 1;
			}
		}
		else
		{
			var displayMonth = _selectedPeriod?.DisplayName;
			selectedMonths = _gstr1ViewModelHelper.SelectSingleMonth(displayYear, displayMonth, out fromDate, out toDate);
			// The year is taken from the period's end date, so the helper's dates decide which
			// calendar year is sent.
			selectedYear = toDate.Year;
		}
		return selectedMonths;
	}
	public ICommand SwitchMenuCommand
	{
		get
		{
			// Created once on first read, unless the setter has replaced it.
			if (_switchMenuCommand == null)
			{
				_switchMenuCommand = new RelayCommand(SwitchMenu);
			}
			return _switchMenuCommand;
		}
		set
		{
			SetProperty(ref _switchMenuCommand, value);
		}
	}
	public bool IsGSTReturnFrequencyQuartery
	{
		get => _isGSTReturnFrequencyQuartery;
		set
		{
			SetProperty(ref _isGSTReturnFrequencyQuartery, value);
		}
	}
	public bool IsGSTReturnFrequencyMonthly
	{
		get => _isGSTReturnFrequencyMonthly;
		set
		{
			SetProperty(ref _isGSTReturnFrequencyMonthly, value);
		}
	}
	/// <summary>
	/// Checks run in order: the year first, then the quarter or the period according to the
	/// frequency flag. Each failure shows a notification and returns without calling the API.
	/// Unknown menu names do nothing.
	/// </summary>
	private void SwitchMenu(object parameter)
	{
		// A non-string parameter makes this cast throw InvalidCastException. A null one reaches
		// the default case.
		var menu = (string)parameter;


		if (SelectedFinancialYear == null)
		{
			NotificationProvider.Error("Error", "Please select Financial Year.");
			return;
		}
		if (IsGSTReturnFrequencyQuartery && SelectedQuarter == null)
		{
			NotificationProvider.Error("Error", "Please select Quarter.");
			return;
		}
		if (IsGSTReturnFrequencyMonthly && SelectedPeriod == null)
		{
			NotificationProvider.Error("Error", "Please select Period.");
			return;
		}
		switch (menu)
		{
			case UPLOAD_GSTR3B:
				Save_GSTR3B();
				break;
			case RESET_GSTR3B:
				Reset_GSTR3B();
				break;
			case FILE_GSTR3B:
				File_GSTR3B();
				break;
			case PROCEED_TO_FILE_GSTR:
				ProceedToFileGSTR3B();
				break;
			default:
				break;
		}
	}

	private void Save_GSTR3B()
	{
		// The month sent is the last of the period. An empty month list makes [^1] throw
		// ArgumentOutOfRangeException.
		_gstr3BAPI.UploadGSTR3B(_selectedMonths[^1], selectedYear, ListHeadsOfPeriod());
		ShowErrors();
	}

	/// <summary>
	/// Files the return with the same heads and period the upload sends.
	/// </summary>
	private void File_GSTR3B()
	{
		_gstr3BAPI.FileGSTR3B(_selectedMonths[^1], selectedYear, ListHeadsOfPeriod());
		ShowErrors();
	}

	/// <summary>
	/// Reset and proceed send the last month of the period, as GSTR-1's do.
	/// </summary>
	private void Reset_GSTR3B()
	{
		_gstr3BAPI.ResetGSTR3B(_selectedMonths[^1], selectedYear);
	}

	private void ProceedToFileGSTR3B()
	{
		_gstr3BAPI.ProceedToFileGSTR3B(_selectedMonths[^1], selectedYear);
	}

	/// <summary>
	/// Asks for the heads from day 1 of the first month to the last day of the last month, both in
	/// selectedYear. For example, months [1, 2] in year 2024 give the 1st of month 1 to day 29 of
	/// month 2, since DaysInMonth(2024, 2) is 29.
	/// </summary>
	private List<TransactionHeadListEntity> ListHeadsOfPeriod()
	{
		int lastDay = DateTime.DaysInMonth(selectedYear, _selectedMonths[^1]);
		var fromDate = _gstr1ViewModelHelper.FromDateStart(selectedYear, _selectedMonths[0], 1);
		var toDate = _gstr1ViewModelHelper.ToDateEnd(selectedYear, _selectedMonths[^1], lastDay);
		return _manageTransactions.ListHeadByDateAndTransactionType(fromDate, toDate);
	}

	/// <summary>
	/// Shows one notification per message. If the list is empty, nothing is shown.
	/// </summary>
	private void ShowErrors()
	{
		foreach (var item in _gstr3BAPI.ErrorMessages)
		{
			NotificationProvider.Error("Validation", item);
		}
	}
}
