/*
 * Backs a sales report screen that charts and totals sale transactions over a daily, weekly,
 * monthly or custom date window. ReportType and the month, year, week, status and date setters all
 * lead into RefreshList, which picks one SetGraph method by ReportType. Each of those methods
 * moves SFromDate and SToDate to the windows it needs and calls GetSumAndTotal once per window.
 * GetSumAndTotal counts the matching sale heads, fetches them all as one page, and derives Sum,
 * Cost and Total from the heads, their body rows and each product's cost price and discount. The
 * dates, Filter, List and the running totals are shared instance state, so each window's figures
 * must be copied out before the next window is set.
 */
using BusinessLayer.Interface;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonLib;
using EntityLayer;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using LiveCharts;
using LiveCharts.Wpf;
using System.Windows;
using Aldavel.Utility;

namespace Aldavel.ViewModel.Tables;
public class SalesReportViewModel : Red_Inventory_Management.Model.TableModel<TransactionHeadListEntity>, IPageControlContract
{
	private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Set by the constructor; GetSumAndTotal and GetRecordsBy query heads, bodies and products
	/// through these two services.
	/// </summary>
	private IManageProducts _manageProducts;

	private IManageTransactions _manageTransactions;

	public SeriesCollection _dailySeriesCollection;

	public SeriesCollection _MonthlySeriesCollection;

	public SeriesCollection _WeeklySeriesCollection;

	public string[] _weeklyLabels;

	public SeriesCollection _CustomSeriesCollection;

	public string[] _CustomLabels;

	private decimal _PriceWithGst;

	private decimal _sumgst;

	private decimal _sum;

	private decimal _Week1Sum;

	private decimal _Week2Sum;

	private decimal _Week3Sum;

	private decimal _Week4Sum;

	private decimal _Day1Sum;

	private decimal _Day2Sum;

	private decimal _Day3Sum;

	private decimal _Day4Sum;

	private decimal _Day5Sum;

	private decimal _Day6Sum;

	private decimal _Day7Sum;

	private decimal _Day1Total;

	private decimal _Day2Total;

	private decimal _Day3Total;

	private decimal _Day4Total;

	private decimal _Day5Total;

	private decimal _Day6Total;

	private decimal _Day7Total;

	private decimal _cost;

	private decimal _total;

	private decimal _Week1Total;

	private decimal _Week2Total;

	private decimal _Week3Total;

	private decimal _Week4Total;

	private int _isShowReferenceReceiptNumber;

	private int _hideColumnForPayment;

	public string _summaryPageText = "Sales Report";

	private TransactionType _transactionType;

	public int _purchaseTotal;

	public int _saleTotal;

	public int _profitTotal;

	public string _customTitle;

	public bool Monthlycheck;

	public decimal TotalDiscount;

	/// <summary>
	/// Starts as a sort by Date, newest first, with no date range or status; RefreshList and the
	/// count methods replace it with the full SortData from GetSortData.
	/// </summary>
	private object filter = new SortData("Date", ListSortDirection.Descending);

	public string _reportType;

	public DateTime _stoDate = DateTime.Today;

	public DateTime _sfromDate = DateTime.Today;

	public List<string> _listMonth;

	/// <summary>
	/// These strings are compared verbatim in RefreshList and SetVisibility; any other value draws
	/// no graph and hides every panel.
	/// </summary>
	public List<string> _reportTypeList = new List<string> { "Daily", "Weekly", "Monthly", "Custom" };

	public string _selectMonth;

	public int _selectYear;

	/// <summary>
	/// A fixed set of years; Initialize still sets SelectYear to the current year even when that
	/// year is not in this list.
	/// </summary>
	public List<int> _listYear = new List<int> { 2023, 2024, 2025, 2026, 2027, 2028, 2029, 2030 };

	public string _selectWeek;

	/// <summary>
	/// Compared verbatim in SetGraphWeekly; a selection outside these four strings charts no days.
	/// </summary>
	public List<string> _listWeek = new List<string> { "1st Week", "2nd Week", "3rd Week", "4th Week" };

	public Visibility _dailyVisibility;

	public Visibility _weeklyVisibility;

	public Visibility _monthlyVisibility;

	public Visibility _customVisibility;

	/// <summary>
	/// Held as text and turned into a TransactionStatus in GetSortData after its spaces become
	/// underscores.
	/// </summary>
	private string _selTransactionStatus = TransactionStatus.All.ToString();

	private bool _isFocusNewRow;

	private string _searchText;

	/// <summary>
	/// Page size passed to ListHead; GetRecordsBy sets it from the pager and GetSumAndTotal
	/// overwrites it with the matching count.
	/// </summary>
	private int _numberOfRecords = 3;

	/// <summary>
	/// Set only by GetRecordsBy, but GetSumAndTotal also passes it to ListHead, so the last pager
	/// offset applies to report fetches as well.
	/// </summary>
	private int _startingIndex;

	public string SummaryPageText
	{
		get
		{
			return _summaryPageText;
		}
	}

	public SeriesCollection DailySeriesCollection
	{
		get
		{
			return _dailySeriesCollection;
		}
		set
		{
			SetProperty(ref _dailySeriesCollection, value, "DailySeriesCollection");
		}
	}

	public string[] Labels { get; set; }

	public Func<double, string> Formatter { get; set; }

	public SeriesCollection MonthlySeriesCollection
	{
		get
		{
			return _MonthlySeriesCollection;
		}
		set
		{
			SetProperty(ref _MonthlySeriesCollection, value, "MonthlySeriesCollection");
		}
	}

	public string[] MonthlyLabels { get; set; }

	public Func<double, string> MonthlyFormatter { get; set; }

	public SeriesCollection WeeklySeriesCollection
	{
		get
		{
			return _WeeklySeriesCollection;
		}
		set
		{
			SetProperty(ref _WeeklySeriesCollection, value, "WeeklySeriesCollection");
		}
	}

	public string[] WeeklyLabels
	{
		get
		{
			return _weeklyLabels;
		}
		set
		{
			SetProperty(ref _weeklyLabels, value, "WeeklyLabels");
		}
	}

	public Func<double, string> WeeklyFormatter { get; set; }

	public SeriesCollection CustomSeriesCollection
	{
		get
		{
			return _CustomSeriesCollection;
		}
		set
		{
			SetProperty(ref _CustomSeriesCollection, value, "CustomSeriesCollection");
		}
	}

	public string[] CustomLabels
	{
		get
		{
			return _CustomLabels;
		}
		set
		{
			SetProperty(ref _CustomLabels, value, "CustomLabels");
		}
	}

	public Func<double, string> CustomFormatter { get; set; }

	/// <summary>
	/// A new command is created on each read; running it replaces Filter with the grid's sort,
	/// which the next RefreshList replaces again through GetSortData.
	/// </summary>
	public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand => new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>(delegate(SortData sort)
	{
		Filter = sort;
	});

	public object Filter
	{
		get
		{
			return filter;
		}
		set
		{
			SetProperty(ref filter, value, "Filter");
		}
	}

	public SalesReportViewModel Service { get; set; }

	public decimal PriceWithGst
	{
		get
		{
			return _PriceWithGst;
		}
		set
		{
			SetProperty(ref _PriceWithGst, value, "PriceWithGst");
		}
	}

	public decimal Sumgst
	{
		get
		{
			return _sumgst;
		}
		set
		{
			SetProperty(ref _sumgst, value, "Sumgst");
		}
	}

	public decimal Sum
	{
		get
		{
			return _sum;
		}
		set
		{
			SetProperty(ref _sum, value, "Sum");
		}
	}

	public decimal Week1Sum
	{
		get
		{
			return _Week1Sum;
		}
		set
		{
			SetProperty(ref _Week1Sum, value, "Week1Sum");
		}
	}

	public decimal Week2Sum
	{
		get
		{
			return _Week2Sum;
		}
		set
		{
			SetProperty(ref _Week2Sum, value, "Week2Sum");
		}
	}

	public decimal Week3Sum
	{
		get
		{
			return _Week3Sum;
		}
		set
		{
			SetProperty(ref _Week3Sum, value, "Week3Sum");
		}
	}

	public decimal Week4Sum
	{
		get
		{
			return _Week4Sum;
		}
		set
		{
			SetProperty(ref _Week4Sum, value, "Week4Sum");
		}
	}

	public decimal Day1Sum
	{
		get
		{
			return _Day1Sum;
		}
		set
		{
			SetProperty(ref _Day1Sum, value, "Day1Sum");
		}
	}

	public decimal Day2Sum
	{
		get
		{
			return _Day2Sum;
		}
		set
		{
			SetProperty(ref _Day2Sum, value, "Day2Sum");
		}
	}

	public decimal Day3Sum
	{
		get
		{
			return _Day3Sum;
		}
		set
		{
			SetProperty(ref _Day3Sum, value, "Day3Sum");
		}
	}

	public decimal Day4Sum
	{
		get
		{
			return _Day4Sum;
		}
		set
		{
			SetProperty(ref _Day4Sum, value, "Day4Sum");
		}
	}

	public decimal Day5Sum
	{
		get
		{
			return _Day5Sum;
		}
		set
		{
			SetProperty(ref _Day5Sum, value, "Day5Sum");
		}
	}

	public decimal Day6Sum
	{
		get
		{
			return _Day6Sum;
		}
		set
		{
			SetProperty(ref _Day6Sum, value, "Day6Sum");
		}
	}

	public decimal Day7Sum
	{
		get
		{
			return _Day7Sum;
		}
		set
		{
			SetProperty(ref _Day7Sum, value, "Day7Sum");
		}
	}

	public decimal Day1Total
	{
		get
		{
			return _Day1Total;
		}
		set
		{
			SetProperty(ref _Day1Total, value, "Day1Total");
		}
	}

	public decimal Day2Total
	{
		get
		{
			return _Day2Total;
		}
		set
		{
			SetProperty(ref _Day2Total, value, "Day2Total");
		}
	}

	public decimal Day3Total
	{
		get
		{
			return _Day3Total;
		}
		set
		{
			SetProperty(ref _Day3Total, value, "Day3Total");
		}
	}

	public decimal Day4Total
	{
		get
		{
			return _Day4Total;
		}
		set
		{
			SetProperty(ref _Day4Total, value, "Day4Total");
		}
	}

	public decimal Day5Total
	{
		get
		{
			return _Day5Total;
		}
		set
		{
			SetProperty(ref _Day5Total, value, "Day5Total");
		}
	}

	public decimal Day6Total
	{
		get
		{
			return _Day6Total;
		}
		set
		{
			SetProperty(ref _Day6Total, value, "Day6Total");
		}
	}

	public decimal Day7Total
	{
		get
		{
			return _Day7Total;
		}
		set
		{
			SetProperty(ref _Day7Total, value, "Day7Total");
		}
	}

	public decimal Cost
	{
		get
		{
			return _cost;
		}
		set
		{
			SetProperty(ref _cost, value, "Cost");
		}
	}

	public decimal Total
	{
		get
		{
			return _total;
		}
		set
		{
			SetProperty(ref _total, value, "Total");
		}
	}

	public decimal Week1Total
	{
		get
		{
			return _Week1Total;
		}
		set
		{
			SetProperty(ref _Week1Total, value, "Week1Total");
		}
	}

	public decimal Week2Total
	{
		get
		{
			return _Week2Total;
		}
		set
		{
			SetProperty(ref _Week2Total, value, "Week2Total");
		}
	}

	public decimal Week3Total
	{
		get
		{
			return _Week3Total;
		}
		set
		{
			SetProperty(ref _Week3Total, value, "Week3Total");
		}
	}

	public decimal Week4Total
	{
		get
		{
			return _Week4Total;
		}
		set
		{
			SetProperty(ref _Week4Total, value, "Week4Total");
		}
	}

	public int IsShowReferenceReceiptNumber
	{
		get
		{
			return _isShowReferenceReceiptNumber;
		}
		set
		{
			SetProperty(ref _isShowReferenceReceiptNumber, value, "IsShowReferenceReceiptNumber");
		}
	}

	public int HideColumnForPayment
	{
		get
		{
			return _hideColumnForPayment;
		}
		set
		{
			SetProperty(ref _hideColumnForPayment, value, "HideColumnForPayment");
		}
	}

	public TransactionType TransactionType
	{
		get
		{
			return _transactionType;
		}
		set
		{
			_transactionType = value;
		}
	}

	public DateTime SToDate
	{
		get
		{
			return _stoDate;
		}
		set
		{
			// The value is moved to 11:59 PM of its day before storing. Only Daily and Custom
			// refresh here, because SetGraphMonthly and SetGraphWeekly set this property many
			// times while their own type is active, and a refresh here would re-enter them.
			value = CommonFunc.GetDateTime1159PM(value);
			SetProperty(ref _stoDate, value, "SToDate");
			if (ReportType == "Daily")
			{
				RefreshList();
			}
			if (ReportType == "Custom")
			{
				RefreshList();
			}
		}
	}

	public DateTime SFromDate
	{
		get
		{
			return _sfromDate;
		}
		set
		{
			// Only Custom refreshes on a new from-date, so SetGraphDaily can copy the to-date in
			// here without starting another refresh.
			value = CommonFunc.GetDateTime1201AMForCurrentTime(value);
			SetProperty(ref _sfromDate, value, "SFromDate");
			if (ReportType == "Custom")
			{
				RefreshList();
			}
		}
	}

	protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
	{
		try
		{
			// The passed dates are not used; the refresh reads SFromDate and SToDate.
			RefreshList();
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-FilterDateRange", error);
		}
	}

	public int PurchaseTotal
	{
		get
		{
			return _purchaseTotal;
		}
		set
		{
			SetProperty(ref _purchaseTotal, value, "PurchaseTotal");
		}
	}

	public int SaleTotal
	{
		get
		{
			return _saleTotal;
		}
		set
		{
			SetProperty(ref _saleTotal, value, "SaleTotal");
		}
	}

	public int ProfitTotal
	{
		get
		{
			return _profitTotal;
		}
		set
		{
			SetProperty(ref _profitTotal, value, "ProfitTotal");
		}
	}

	public List<string> ReportTypeList
	{
		get
		{
			return _reportTypeList;
		}
	}

	public List<string> ListMonth
	{
		get
		{
			return _listMonth;
		}
		set
		{
			SetProperty(ref _listMonth, value, "ListMonth");
		}
	}

	public string SelectMonth
	{
		get
		{
			return _selectMonth;
		}
		set
		{
			SetProperty(ref _selectMonth, value, "SelectMonth");
			RefreshList();
			SetVisibility();
		}
	}

	public List<int> ListYear
	{
		get
		{
			return _listYear;
		}
	}

	public int SelectYear
	{
		get
		{
			return _selectYear;
		}
		set
		{
			SetProperty(ref _selectYear, value, "SelectYear");
			RefreshList();
			SetVisibility();
		}
	}

	public List<string> ListWeek
	{
		get
		{
			return _listWeek;
		}
	}

	public string SelectWeek
	{
		get
		{
			return _selectWeek;
		}
		set
		{
			// Only SetGraphWeekly reads the week, but the refresh runs for every report type; the
			// same holds for the month and year setters.
			SetProperty(ref _selectWeek, value, "SelectWeek");
			RefreshList();
			SetVisibility();
		}
	}

	public Visibility DailyVisibility
	{
		get
		{
			return _dailyVisibility;
		}
		set
		{
			SetProperty(ref _dailyVisibility, value, "DailyVisibility");
		}
	}

	public Visibility WeeklyVisibility
	{
		get
		{
			return _weeklyVisibility;
		}
		set
		{
			SetProperty(ref _weeklyVisibility, value, "WeeklyVisibility");
		}
	}

	public Visibility MonthlyVisibility
	{
		get
		{
			return _monthlyVisibility;
		}
		set
		{
			SetProperty(ref _monthlyVisibility, value, "MonthlyVisibility");
		}
	}

	public Visibility CustomVisibility
	{
		get
		{
			return _customVisibility;
		}
		set
		{
			SetProperty(ref _customVisibility, value, "CustomVisibility");
		}
	}

	public string SelTransactionStatus
	{
		get
		{
			return _selTransactionStatus;
		}
		set
		{
			SetProperty(ref _selTransactionStatus, value, "SelTransactionStatus");
			// The new status reaches the query through GetSortData on the next count.
			RefreshList();
		}
	}

	public bool IsFocusNewRow
	{
		get
		{
			return _isFocusNewRow;
		}
		set
		{
			SetProperty(ref _isFocusNewRow, value, "IsFocusNewRow");
		}
	}

	public IEnumerable<string> ints { get; set; }

	public IEnumerable<decimal> gsts { get; set; }

	private void Initialize()
	{
		// ReportType is still null while the date, status and year setters run, so their refreshes
		// draw no graph and only rebuild Filter. ReportType is assigned after ListMonth and
		// SelectMonth because SetGraphMonthly and SetGraphWeekly parse the month name.
		SToDate = DateTime.Today;
		SFromDate = DateTime.Today;
		Service = this;
		// Stored as the text GetEnumDescription returns for All, which GetSortData must be able to
		// parse back once spaces are replaced with underscores.
		SelTransactionStatus = CommonLib.CommonFunc.GetEnumDescription(TransactionStatus.All);
		SelectYear = DateTime.Now.Year;
		AllMonth();
		SelectMonth = $"{DateTime.Now:MMMM}";
		// The first assignment that draws a graph: it sets visibility and runs SetGraphDaily for
		// today.
		ReportType = "Daily";
		SelectWeek = "1st Week";
		SetVisibility();
	}

	public SalesReportViewModel(IManageProducts manageProducts, IManageTransactions manageTransactions)
	{
		_manageProducts = manageProducts;
		_manageTransactions = manageTransactions;
		Initialize();
		// Runs the Daily graph again, after Initialize has already run it from the ReportType and
		// SelectWeek setters.
		RefreshList();
	}

	/// <summary>
	/// Clears the weekly buckets and the running totals before a Monthly or Weekly pass; the Day
	/// fields and TotalDiscount keep their values.
	/// </summary>
	public void intiZero()
	{
		Sum = decimal.Zero;
		Week1Sum = decimal.Zero;
		Week2Sum = decimal.Zero;
		Week3Sum = decimal.Zero;
		Week4Sum = decimal.Zero;
		Cost = decimal.Zero;
		Total = decimal.Zero;
		Week1Total = decimal.Zero;
		Week2Total = decimal.Zero;
		Week3Total = decimal.Zero;
		Week4Total = decimal.Zero;
		PriceWithGst = decimal.Zero;
		Sumgst = decimal.Zero;
	}

	protected override void RefreshList(object parameter = null)
	{
		try
		{
			// These are separate ifs, but ReportType holds one value, so at most one graph is
			// drawn; a null or unknown type draws none and still rebuilds Filter.
			if (ReportType == "Daily")
			{
				SetGraphDaily();
			}
			if (ReportType == "Monthly")
			{
				SetGraphMonthly();
			}
			if (ReportType == "Weekly")
			{
				SetGraphWeekly();
			}
			if (ReportType == "Custom")
			{
				SetGraphCustom();
			}
			Service = this;
			// Filter is rebuilt from the dates the graph method left in place, so the table
			// follows the last window computed.
			Filter = GetSortData();
			// Flipping Reset changes its value on every refresh, which a binding on it can
			// observe.
			Reset = !Reset;
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-RefreshList", error);
		}
	}

	public string CustomTitle
	{
		get
		{
			return _customTitle;
		}
		set
		{
			SetProperty(ref _customTitle, value, "CustomTitle");
		}
	}

	private void SetGraphCustom()
	{
		// Custom range: totals over whatever SFromDate and SToDate hold, with no buckets.
		GetSumAndTotal();
	}

	/// <summary>
	/// Builds four buckets for the selected month, then runs a last pass over the whole month so
	/// Sum and Total end up holding the month's figures. The weeks are days 1-7, 8-14, 15-21 and
	/// 22 to the last day; the from-date setter snaps to the start of the day and the to-date
	/// setter to 11:59 PM, so each day falls inside one window.
	/// </summary>
	public void SetGraphMonthly()
	{
		intiZero();
		int yearnow = SelectYear;
		// SelectMonth is parsed with the current culture, the same culture AllMonth uses to fill
		// the list.
		int monthnow = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture).Month;
		int daysInMonth = DateTime.DaysInMonth(yearnow, monthnow);
		SFromDate = new DateTime(yearnow, monthnow, 1);
		SToDate = new DateTime(yearnow, monthnow, 7);
		GetSumAndTotal();
		Week1Sum = Sum;
		Week1Total = Total;
		SFromDate = new DateTime(yearnow, monthnow, 8);
		SToDate = new DateTime(yearnow, monthnow, 14);
		GetSumAndTotal();
		Week2Sum = Sum;
		Week2Total = Total;
		SFromDate = new DateTime(yearnow, monthnow, 15);
		SToDate = new DateTime(yearnow, monthnow, 21);
		GetSumAndTotal();
		Week3Sum = Sum;
		Week3Total = Total;
		SFromDate = new DateTime(yearnow, monthnow, 22);
		// For February 2024, daysInMonth is 29, so this last bucket covers days 22 to 29, eight
		// days.
		SToDate = new DateTime(yearnow, monthnow, daysInMonth);
		GetSumAndTotal();
		Week4Sum = Sum;
		Week4Total = Total;
		SFromDate = new DateTime(yearnow, monthnow, 1);
		SToDate = new DateTime(yearnow, monthnow, daysInMonth);
		GetSumAndTotal();
		// The (int) casts drop any fraction, so a week of 1234.99 plots as 1234.
		MonthlySeriesCollection = new SeriesCollection
		{
			new ColumnSeries
			{
				Title = "Sale",
				Values = new ChartValues<int>
				{
					(int)Week1Sum,
					(int)Week2Sum,
					(int)Week3Sum,
					(int)Week4Sum
				}
			}
		};
		MonthlyLabels = new string[4] { "Frist Week", "Second Week", "Third Week", "Last Week" };
		MonthlyFormatter = (double value) => value.ToString("N");
		SetVisibility();
	}

	public void SetGraphWeekly()
	{
		intiZero();
		int yearnow = SelectYear;
		int monthnow = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture).Month;
		int daysInMonth = DateTime.DaysInMonth(yearnow, monthnow);
		List<decimal> daySaleSumList = new List<decimal>();
		List<decimal> dayProfit = new List<decimal>();
		List<string> daymonth = new List<string>();
		// Charts one bar per day from start up to end - 1. The weeks are days 1-7, 8-14, 15-21 and
		// 22 to the last day, the same as the Monthly buckets.
		void GetWeekDay(int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				SFromDate = new DateTime(yearnow, monthnow, i);
				SToDate = new DateTime(yearnow, monthnow, i);
				GetSumAndTotal();
				// The label uses the to-date, which the to-date setter has moved to 11:59 PM of
				// the same day, so each label names the window's day.
				daymonth.Add(SToDate.ToString("dd/MM"));
				daySaleSumList.Add(Sum);
				dayProfit.Add(Total);
			}
			// The week totals are summed from the per-day figures.
			Sum = daySaleSumList.Sum();
			Total = dayProfit.Sum();
		}
		// If SelectWeek matches none of the four strings, the lists stay empty and the chart has
		// no bars.
		if (IsFirstWeek())
		{
			GetWeekDay(1, 8);
		}
		if (SelectWeek == "2nd Week")
		{
			GetWeekDay(8, 15);
		}
		if (SelectWeek == "3rd Week")
		{
			GetWeekDay(15, 22);
		}
		if (SelectWeek == "4th Week")
		{
			// The end bound is exclusive, so daysInMonth + 1 includes the last day: April gives
			// days 22 to 30, nine bars.
			GetWeekDay(22, daysInMonth + 1);
		}
		IList<int> saleValues = new List<int>();
		for (int j = 0; j < daySaleSumList.Count; j++)
		{
			// Convert.ToInt32 rounds to the nearest integer with ties to even, unlike the
			// truncating casts in SetGraphMonthly.
			saleValues.Add(Convert.ToInt32(daySaleSumList[j]));
		}
		IList<int> profitValues = new List<int>();
		for (int i = 0; i < dayProfit.Count; i++)
		{
			profitValues.Add(Convert.ToInt32(dayProfit[i]));
		}
		IChartValues saleChartValues = new ChartValues<int>();
		foreach (int item in saleValues)
		{
			saleChartValues.Add(item);
		}
		IChartValues profitChartValues = new ChartValues<int>();
		foreach (int item2 in profitValues)
		{
			profitChartValues.Add(item2);
		}
		WeeklySeriesCollection = new SeriesCollection
		{
			new ColumnSeries
			{
				Title = "Sale",
				Values = saleChartValues
			}
		};
		// Labels and bars line up because GetWeekDay appends to both once per day.
		WeeklyLabels = daymonth.ToArray();
		WeeklyFormatter = (double value) => value.ToString("N");
		SetVisibility();
	}

	private bool IsFirstWeek()
	{
		return SelectWeek == "1st Week";
	}

	public void GetSumAndTotal()
	{
		// The count and the fetch both take this type, so it is fixed to Sale before counting.
		_transactionType = TransactionType.Sale;
		// The count is fetched synchronously, so Sum, Cost and Total are updated for the current
		// window when this method returns.
		GetSumAndTotal(GetTotalCountSync());
	}

	private void GetSumAndTotal(int result)
	{
		// The count from the query becomes the page size, so ListHead below fetches every
		// matching head in one page instead of the default of 3.
		_numberOfRecords = result;
		// GetTotalCountSync has just set Filter to the current window's SortData, so the heads
		// fetched here are the ones that were counted.
		List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);
		Sum = 0m;
		Total = 0m;
		Cost = 0m;
		TotalDiscount = 0m;
		// CaluclateSum truncates to an int, so head totals of 10.75 and 5.50 give Sum 16, not
		// 16.25.
		Sum = CaluclateSum();
		Sumgst = List.Select((TransactionHeadListEntity x) => x.Head.GST).Sum();
		ints = List.Select((TransactionHeadListEntity x) => x.Head.Id).ToList();
		foreach (string item in ints)
		{
			List<TransactionBodyListEntity> bodyList = _manageTransactions.ListBody(item);
			// Only product id and quantity are kept from each body row; prices come from the
			// product record.
			var productQuantities = bodyList.Select((TransactionBodyListEntity x) => new { x.Body.ProductId, x.Body.Quantity }).ToList();
			foreach (var Body in productQuantities)
			{
				List<ProductListEntity> productById = _manageProducts.GetProductById(Body.ProductId);
				// FirstOrDefault gives 0 when no product matches, so that line adds no cost and no
				// discount.
				decimal costPrice = productById.Select((ProductListEntity x) => x.CostPrice).FirstOrDefault();
				decimal discount = productById.Select((ProductListEntity x) => x.Discount).FirstOrDefault();
				decimal lineCost = costPrice * Body.Quantity;
				// The discount is a percentage of the line's cost: cost price 20, quantity 3 and
				// discount 10 give lineCost 60 and lineDiscount 6.
				decimal lineDiscount = discount * lineCost / 100m;
				TotalDiscount += lineDiscount;
				Cost = lineCost + Cost;
			}
		}
		// Cost is line costs plus GST minus discounts; with the line above, GST 5 and Sum 100,
		// Cost is 60 + 5 - 6 = 59 and Total is 100 - 59 = 41.
		Cost += Sumgst;
		Cost -= TotalDiscount;
		Total = Sum - Cost;
	}

	public void SetGraphDaily()
	{
		// The window is the to-date's own day: the from-date setter moves the copied value to that
		// day's start while SToDate stays at 11:59 PM.
		SFromDate = SToDate;
		GetSumAndTotal();
		DailySeriesCollection = new SeriesCollection
		{
			new ColumnSeries
			{
				Title = "Sale",
				Values = new ChartValues<int> { (int)Sum }
			}
		};
		// DayOfWeek.ToString gives the enum name, such as Monday, not a day name from the culture.
		Labels = new string[1] { _stoDate.DayOfWeek.ToString() };
		Formatter = (double value) => value.ToString("N");
	}

	public string ReportType
	{
		get
		{
			return _reportType;
		}
		set
		{
			// Visibility is set first and then the graph for the new type is drawn; the refresh
			// runs on every assignment, even an unchanged one.
			SetProperty(ref _reportType, value, "ReportType");
			SetVisibility();
			RefreshList();
		}
	}

	public void AllMonth()
	{
		List<string> list = new List<string>();
		// Index 0 holds month 1; these are the names SelectMonth must match exactly when parsed
		// with the MMMM format.
		for (int i = 1; i <= 12; i++)
		{
			list.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i).ToString());
		}
		ListMonth = list;
	}

	public void HideAll()
	{
		DailyVisibility = Visibility.Collapsed;
		WeeklyVisibility = Visibility.Collapsed;
		MonthlyVisibility = Visibility.Collapsed;
		CustomVisibility = Visibility.Collapsed;
	}

	public void SetVisibility()
	{
		// Everything is collapsed first, so at most one panel is visible afterwards.
		HideAll();
		if (ReportType == "Daily")
		{
			DailyVisibility = Visibility.Visible;
		}
		if (ReportType == "Weekly")
		{
			WeeklyVisibility = Visibility.Visible;
		}
		if (ReportType == "Monthly")
		{
			MonthlyVisibility = Visibility.Visible;
		}
		if (ReportType == "Custom")
		{
			CustomVisibility = Visibility.Visible;
		}
	}

	protected override void FilterItems(object parameter)
	{
		try
		{
			// A null parameter clears the search text; anything else is stored as its string form
			// and carried into every later SortData, including the report counts.
			string searchText = ((parameter != null) ? parameter.ToString() : null);
			_searchText = searchText;
			Filter = GetSortData();
			RefreshUserControlList();
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-FilterItems", error);
		}
	}

	private SortData GetSortData()
	{
		// Built from the backing fields, so it carries the dates as the setters adjusted them. The
		// status text "Two Words" would be parsed as member Two_Words, case-sensitively; a null
		// status makes Enum.Parse throw, which each caller shown catches.
		return new SortData("Date", ListSortDirection.Descending, _searchText)
		{
			FromDate = _sfromDate,
			ToDate = _stoDate,
			TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus?.Replace(" ", "_"), ignoreCase: false),
			TransactionType = TransactionType.Sale
		};
	}

	public async Task<int> GetTotalCount()
	{
		try
		{
			SortData sortData;
			Filter = (sortData = GetSortData());
			// Filter is set to the same SortData that is counted, so a later ListHead on Filter
			// sees the same window.
			return await _manageTransactions.ListHeadCountAsync(sortData, _transactionType);
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-GetTotalCount", error);
			return 0;
		}
	}

	public int GetTotalCountSync()
	{
		try
		{
			SortData filter = GetSortData();
			Filter = filter;
			// On any failure the count is 0, which GetSumAndTotal then uses as its page size.
			return _manageTransactions.ListHeadCount(filter, _transactionType);
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-GetTotalCount", error);
			return 0;
		}
	}

	public async Task<int> GetTotalCountAsync()
	{
		try
		{
			SortData sortData;
			Filter = (sortData = GetSortData());
			// Identical to GetTotalCount; a failure is logged and reported as a count of 0.
			return await _manageTransactions.ListHeadCountAsync(sortData, _transactionType);
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-GetTotalCount", error);
			return 0;
		}
	}

	public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
	{
		try
		{
			_startingIndex = startingIndex;
			_numberOfRecords = numberOfRecords;
			List = _manageTransactions.ListHead(startingIndex, numberOfRecords, sortData, TransactionType);
			// List now holds only this page, so Sum covers just this page's heads.
			Sum = CaluclateSum();
			ints = List.Select((TransactionHeadListEntity x) => x.Head.Id);
			Cost = 0m;
			foreach (string item in ints)
			{
				List<TransactionBodyListEntity> bodyList = _manageTransactions.ListBody(item);
				// Each body row adds its product's unit cost price once, with no quantity, GST or
				// discount, so this Cost differs from the one GetSumAndTotal computes.
				IEnumerable<string> bodyIds = bodyList.Select((TransactionBodyListEntity x) => x.Body.ProductId).ToList();
				foreach (string item2 in bodyIds)
				{
					// The product is looked up by the body row's ProductId, as in GetSumAndTotal.
					// Cost is reset before each page. This method always returns an empty
					// collection.
					decimal costPrice = _manageProducts.GetProductById(item2).Select((ProductListEntity x) => x.CostPrice).FirstOrDefault();
					Cost += costPrice;
				}
			}
			return new List<object>();
		}
		catch (Exception error)
		{
			log.Error("TransactionsViewModel-GetRecordsBy", error);
			return new List<object>();
		}
	}

	private int CaluclateSum()
	{
		// Sets Sum to the exact decimal total and returns it truncated; callers assign the result
		// back to Sum, so the fraction is lost.
		Sum = List.Select((TransactionHeadListEntity x) => x.Head.TotalPrice).Sum();
		return (int)Sum;
	}

	/// <summary>
	/// This report adds, edits and deletes nothing, so these overrides have empty bodies.
	/// </summary>
	protected override void NewItem(object parameter)
	{
	}

	public Red_Inventory_Management.Model.EditItemModel<ProductListEntity> editItemModel { get; set; }

	protected override void DeleteItem(object parameter)
	{
	}

	protected override void EditItem(object parameter)
	{
	}
}
