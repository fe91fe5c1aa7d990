/*
 * Builds an expense report screen. It queries transaction heads of type Expense for a date window
 * and works out a sum, a cost and a total. It plots them with LiveCharts as Daily, Weekly, Monthly
 * or Custom views, and prints the figures as an HTML report converted to PDF. Changing ReportType,
 * the month, year, week or status calls RefreshList, and so does SToDate in Daily and either date
 * in Custom; RefreshList runs one SetGraph method. Each SetGraph method moves SFromDate and
 * SToDate through one or more windows and calls GetSumAndTotal for each. The Sum, Total, Cost and
 * Filter left by the last window are what RefreshList and the printed report read.
 */
using BusinessLayer.Interface;
using CommonLib;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using Html2Pdf;
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Aldavel.GenerateHtml;
using Aldavel.Model.ViewModelBase;
using Aldavel.Service;
using Aldavel.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ActivatorUtilities = Microsoft.Extensions.DependencyInjection.ActivatorUtilities;

namespace Aldavel.ViewModel.Tables
{
    /// <summary>
    /// A table view model over TransactionHeadListEntity rows that also serves as its own paging
    /// contract: Service is pointed at this instance in Initialize and again on every RefreshList.
    /// </summary>
    public class ExpenseReportViewModel : Red_Inventory_Management.Model.TableModel<TransactionHeadListEntity>, PagingControlProject.Custom_Control.IPageControlContract
    {
        #region Fields

        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IServiceProvider _serviceProvider;
        private IManageTransactionSetting _manageTransactionSetting;
        private const string EXPENSE = "Expense";
        public SeriesCollection _dailySeriesCollection;
        public SeriesCollection _MonthlySeriesCollection;
        public SeriesCollection _WeeklySeriesCollection;
        public string[] _weeklyLabels;
        public SeriesCollection _CustomSeriesCollection;
        public string[] _CustomLabels;
        private ICommand? _printCommand;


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


        public string _summaryPageText = "Expense Report";

        public int IsShowReferenceReceiptNumber
        {
            get { return _isShowReferenceReceiptNumber; }
            set { SetProperty(ref _isShowReferenceReceiptNumber, value); }
        }

        private int _hideColumnForPayment;

        public int HideColumnForPayment
        {
            get { return _hideColumnForPayment; }
            set { SetProperty(ref _hideColumnForPayment, value); }
        }

        /// <summary>
        /// Backing field for TransactionType; GetSumAndTotal writes Expense here directly, and
        /// ListHead and ListHeadCount receive it as their type argument.
        /// </summary>
        private TransactionType _transactionType;
        private const string CUSTOM = "Custom";
        private const string DAILY = "Daily";

        /// <summary>
        /// Default sort of Date descending until GetSortData replaces it with a SortData carrying
        /// the date window, search text and status.
        /// </summary>
        private object filter = new PagingControlProject.SortData("Date", System.ComponentModel.ListSortDirection.Descending);

        public int _purchaseTotal;
        public int _saleTotal;
        public int _profitTotal;
        public string _customTitle;
        public bool Monthlycheck = false;
        public decimal TotalDiscount;
        public string _reportType;
        public List<string> _listMonth;
        public string _selectMonth;
        public int _selectYear;
        public string _selectWeek;
        public Visibility _dailyVisibility;
        public Visibility _weeklyVisibility;
        public Visibility _monthlyVisibility;
        public Visibility _customVisibility;
        private bool _isFocusNewRow;

        /// <summary>
        /// One logger for the class, named after the declaring type; every catch block in this file
        /// logs through it and carries on.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields

        #region Construtors

        public ExpenseReportViewModel(IManageProducts manageProducts, IManageTransactions manageTransactions, IFileConfig fileConfig, ICommonFuncDI commonFuncDI, IManagePartners managePartners, IManageTransactionSetting manageTransactionSetting, IServiceProvider serviceProvider) : base()
        {
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            // The dependencies used by the query and report code are assigned before Initialize,
            // because Initialize's property setters already trigger RefreshList and database
            // queries.
            _fileConfig = fileConfig;
            _serviceProvider = serviceProvider;
            Initialize();
            // A refresh after Initialize, with ReportType already Daily, so the daily chart and
            // Filter are computed once more from the final initial state.
            RefreshList(null);
            _commonFuncDI = commonFuncDI;
            _managePartner = managePartners;
            _manageTransactionSetting = manageTransactionSetting;
        }

        #endregion Construtors

        #region Properties

        public string SummaryPageText
        {
            get { return _summaryPageText; }

        }

        public SeriesCollection DailySeriesCollection
        {
            get { return _dailySeriesCollection; }
            set { SetProperty(ref _dailySeriesCollection, value); }
        }

        /// <summary>
        /// Set by SetGraphDaily; plain auto-properties that raise no change notification, unlike
        /// WeeklyLabels and CustomLabels.
        /// </summary>
        public string[] Labels { get; set; }
        public Func<double, string> Formatter { get; set; }

        public SeriesCollection MonthlySeriesCollection
        {
            get { return _MonthlySeriesCollection; }
            set { SetProperty(ref _MonthlySeriesCollection, value); }
        }

        public string[] MonthlyLabels { get; set; }

        public Func<double, string> MonthlyFormatter { get; set; }

        public SeriesCollection WeeklySeriesCollection
        {
            get { return _WeeklySeriesCollection; }
            set { SetProperty(ref _WeeklySeriesCollection, value); }
        }

        public string[] WeeklyLabels { get { return _weeklyLabels; } set { SetProperty(ref _weeklyLabels, value); } }

        public Func<double, string> WeeklyFormatter { get; set; }

        public SeriesCollection CustomSeriesCollection
        {
            get { return _CustomSeriesCollection; }
            set { SetProperty(ref _CustomSeriesCollection, value); }
        }

        public string[] CustomLabels { get { return _CustomLabels; } set { SetProperty(ref _CustomLabels, value); } }

        public Func<double, string> CustomFormatter { get; set; }

        /// <summary>
        /// Setter order matters here: ReportType is still null while the dates, status, year and
        /// month are set, so those setters refresh without drawing a graph. ReportType = DAILY is
        /// the first assignment that runs SetGraphDaily.
        /// </summary>
        private void Initialize()
        {
            SToDate = DateTime.Today;

            // The from-date setter moves this to 12:01 AM of yesterday, while the to-date setter
            // has already moved today to 11:59 PM.
            SFromDate = DateTime.Today.AddDays(-1); ;
            Service = this;
            SelTransactionStatus = TransactionStatus.Select_Status.GetEnumDescription();
            SelectYear = System.DateTime.Now.Year;
            AllMonth();
            SelectMonth = string.Format("{0:MMMM}", System.DateTime.Now);
            ReportType = DAILY;
            SelectWeek = "1st Week";
            SetVisibility();
        }

        public ICommand? PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new Red_Inventory_Management.Model.RelayCommand(Print);
                }
                return _printCommand;
            }
        }

        /// <summary>
        /// Marks the UI busy, writes the HTML report, converts it to a PDF beside it with the same
        /// name, and opens the PDF through a GenerateHtml instance built by ActivatorUtilities from
        /// the service provider.
        /// </summary>
        private void Print(object? obj)
        {
            UiServices.SetBusyState();
            string reportName = $"{DateTime.Now:yyyy-MM-dd}{DateTime.Now.ToLongTimeString().Replace(" ", "").Replace(":", "")}";
            var fileName = GenerateExpenseReport("ExpenseReport");
            var htmlToPdfAnalyzer = new Html2Pdf.GeneratePdf();
            // Only the extension changes, so the PDF lands in the same Temp folder as the HTML;
            // every print targets the same ExpenseReport.html and ExpenseReport.pdf paths.
            var path = Path.ChangeExtension(fileName, ".pdf");
            htmlToPdfAnalyzer.GenerateToPdf(fileName, path);
            var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
            generateHtml.OpenFile(path);
        }

        /// <summary>
        /// Creates the Temp folder under the configured system path if it is missing, then fills
        /// the fixed sample template under the application base directory with the report model. It
        /// returns the full path of the HTML file.
        /// </summary>
        internal string GenerateExpenseReport(string fileName)
        {
            InvoiceGenerator invoiceGenerator = new InvoiceGenerator();

            var purchaseReportModel = GetExpenseReportModel();
            var fileLocation = _fileConfig.SystemFilePath;
            fileLocation = Path.Combine(fileLocation, "Temp");
            if (!Directory.Exists(fileLocation)) { Directory.CreateDirectory(fileLocation); }
            fileLocation = fileLocation + "\\" + fileName + ".html";
            var actualFileName = AppDomain.CurrentDomain.BaseDirectory + "Templates\\ExpenseTemplates\\sample1\\sample.html";
            invoiceGenerator.GenerateInvoice<ExpenseReportModel>(actualFileName, fileLocation, purchaseReportModel);
            return fileLocation;
        }

        /// <summary>
        /// Fills the report model from the current state. For Daily, FromDate repeats ToDate, so
        /// the header shows the single day that the query window covers.
        /// </summary>
        private ExpenseReportModel GetExpenseReportModel()
        {
            // Total here is whatever the last GetSumAndTotal left (Sum minus Cost), so the printed
            // figure follows the last window the current report type queried.
            return new ExpenseReportModel
            {
                StoreAddressLine1 = Common.CommonInfo.StoreAddress,
                StoreEmail = Common.CommonInfo.StoreEmail,
                StoreName = Common.CommonInfo.StoreName,
                StoreWebsite = Common.CommonInfo.StoreWebsite,
                StoreMobileNumber = Common.CommonInfo.StoreMobileNumber,
                ReportType = ReportType,
                FromDate = ReportType != DAILY ? SFromDate.ToString("dd-MMM-yyyy") : SToDate.ToString("dd-MMM-yyyy").ToString(),
                ToDate = SToDate.ToString("dd-MMM-yyyy").ToString(),
                Total = Total,
                AmountInWords = NumberToWords.ConvertAmount(Convert.ToDouble(Total)),
            };
        }

        /// <summary>
        /// Each read builds a new command; executing it replaces Filter with the SortData it
        /// receives.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand
        {
            get => new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>(sort => Filter = sort);
        }

        /// <summary>
        /// Typed as object so it can hold the initial sort or any SortData; GetTotalCountSync and
        /// GetTotalCount overwrite it with the query they run.
        /// </summary>
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        public ExpenseReportViewModel Service { get; set; }
        public decimal PriceWithGst
        {
            get { return _PriceWithGst; }
            set { SetProperty(ref _PriceWithGst, value); }
        }



        public decimal Sumgst
        {
            get { return _sumgst; }
            set { SetProperty(ref _sumgst, value); }
        }

        public decimal Sum
        {
            get { return _sum; }
            set { SetProperty(ref _sum, value); }
        }


        public decimal Week1Sum
        {
            get { return _Week1Sum; }
            set { SetProperty(ref _Week1Sum, value); }
        }

        public decimal Week2Sum
        {
            get { return _Week2Sum; }
            set { SetProperty(ref _Week2Sum, value); }
        }

        public decimal Week3Sum
        {
            get { return _Week3Sum; }
            set { SetProperty(ref _Week3Sum, value); }
        }
        public decimal Week4Sum
        {
            get { return _Week4Sum; }
            set { SetProperty(ref _Week4Sum, value); }
        }

        public decimal Day1Sum
        {
            get { return _Day1Sum; }
            set { SetProperty(ref _Day1Sum, value); }
        }

        public decimal Day2Sum
        {
            get { return _Day2Sum; }
            set { SetProperty(ref _Day2Sum, value); }
        }

        public decimal Day3Sum
        {
            get { return _Day3Sum; }
            set { SetProperty(ref _Day3Sum, value); }
        }
        public decimal Day4Sum
        {
            get { return _Day4Sum; }
            set { SetProperty(ref _Day4Sum, value); }
        }

        public decimal Day5Sum
        {
            get { return _Day5Sum; }
            set { SetProperty(ref _Day5Sum, value); }
        }

        public decimal Day6Sum
        {
            get { return _Day6Sum; }
            set { SetProperty(ref _Day6Sum, value); }
        }
        public decimal Day7Sum
        {
            get { return _Day7Sum; }
            set { SetProperty(ref _Day7Sum, value); }
        }

        public decimal Day1Total
        {
            get { return _Day1Total; }
            set { SetProperty(ref _Day1Total, value); }
        }

        public decimal Day2Total
        {
            get { return _Day2Total; }
            set { SetProperty(ref _Day2Total, value); }
        }

        public decimal Day3Total
        {
            get { return _Day3Total; }
            set { SetProperty(ref _Day3Total, value); }
        }
        public decimal Day4Total
        {
            get { return _Day4Total; }
            set { SetProperty(ref _Day4Total, value); }
        }

        public decimal Day5Total
        {
            get { return _Day5Total; }
            set { SetProperty(ref _Day5Total, value); }
        }

        public decimal Day6Total
        {
            get { return _Day6Total; }
            set { SetProperty(ref _Day6Total, value); }
        }
        public decimal Day7Total
        {
            get { return _Day7Total; }
            set { SetProperty(ref _Day7Total, value); }
        }

        public decimal Cost
        {
            get { return _cost; }
            set { SetProperty(ref _cost, value); }
        }

        public decimal Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }
        public decimal Week1Total
        {
            get { return _Week1Total; }
            set { SetProperty(ref _Week1Total, value); }
        }

        public decimal Week2Total
        {
            get { return _Week2Total; }
            set { SetProperty(ref _Week2Total, value); }
        }

        public decimal Week3Total
        {
            get { return _Week3Total; }
            set { SetProperty(ref _Week3Total, value); }
        }

        public decimal Week4Total
        {
            get { return _Week4Total; }
            set { SetProperty(ref _Week4Total, value); }
        }
        /// <summary>
        /// The setter skips SetProperty, so assigning this raises no change notification.
        /// </summary>
        public TransactionType TransactionType
        {
            get { return _transactionType; }
            set
            {
                _transactionType = value;
            }
        }

        /// <summary>
        /// Starts at midnight today until the first assignment through SToDate moves it to 11:59
        /// PM.
        /// </summary>
        public DateTime _stoDate = System.DateTime.Today;

        /// <summary>
        /// The refresh runs on every assignment, even when SetProperty finds the value unchanged,
        /// and only for Daily and Custom. Monthly and Weekly assign this repeatedly inside their
        /// own SetGraph methods, and would re-enter RefreshList if it also refreshed for them.
        /// </summary>
        public DateTime SToDate
        {
            get { return _stoDate; }
            set
            {
                value = value.GetDateTime1159PM();
                SetProperty(ref _stoDate, value);

                if (ReportType == DAILY)
                {
                    RefreshList(null);
                }
                if (ReportType == CUSTOM)
                {
                    RefreshList(null);
                }
            }
        }

        public DateTime _sfromDate = System.DateTime.Today;

        /// <summary>
        /// Refreshes only in Custom; SetGraphDaily assigns this while in Daily, and a refresh there
        /// would call SetGraphDaily again from inside itself.
        /// </summary>
        public DateTime SFromDate
        {
            get { return _sfromDate; }
            set
            {
                value = CommonFunc.GetDateTime1201AMForCurrentTime(value);
                SetProperty(ref _sfromDate, value);
                if (ReportType == CUSTOM)
                {
                    RefreshList(null);
                }
            }
        }

        /// <summary>
        /// Ignores both arguments and rebuilds from SFromDate and SToDate; any exception is logged
        /// and swallowed.
        /// </summary>
        protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
            try
            {
                RefreshList(null);
            }
            catch (Exception ex) { log.Error($"TransactionsViewModel-FilterDateRange", ex); }
        }

        public int PurchaseTotal
        {
            get { return _purchaseTotal; }
            set { SetProperty(ref _purchaseTotal, value); }
        }

        public int SaleTotal
        {
            get { return _saleTotal; }
            set { SetProperty(ref _saleTotal, value); }
        }

        public int ProfitTotal
        {
            get { return _profitTotal; }
            set { SetProperty(ref _profitTotal, value); }
        }


        /// <summary>
        /// Zeroes the sums, week buckets, Cost, Total and GST before a Monthly or Weekly rebuild,
        /// so a week choice that matches nothing shows zeros rather than the previous figures. The
        /// Day fields are not touched.
        /// </summary>
        public void intiZero()
        {
            Sum = 0;
            Week1Sum = 0;
            Week2Sum = 0;
            Week3Sum = 0;
            Week4Sum = 0;
            Cost = 0;
            Total = 0;
            Week1Total = 0;
            Week2Total = 0;
            Week3Total = 0;
            Week4Total = 0;
            PriceWithGst = 0;
            Sumgst = 0;
        }

        /// <summary>
        /// Runs at most one SetGraph method, chosen by exact string match on ReportType; any other
        /// value draws nothing but still rebuilds Filter.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                if (ReportType == DAILY)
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
                if (ReportType == CUSTOM)
                {
                    SetGraphCustom();
                }
                Service = this;
                // Built after the graph methods have moved the dates, so Filter ends on the last
                // window used: the whole month for Monthly, the last day looped for Weekly, the
                // selected day for Daily.
                Filter = GetSortData();
                // Flipping the flag guarantees it differs from its previous value on every
                // refresh.
                Reset = !Reset;
            }
            catch (Exception ex) { log.Error($"TransactionsViewModel-RefreshList", ex); }
        }

        public string CustomTitle
        {
            get { return _customTitle; }
            set { SetProperty(ref _customTitle, value); }
        }

        /// <summary>
        /// Computes Sum, Total and Cost for SFromDate to SToDate only; no series or labels are
        /// assigned here, so CustomSeriesCollection keeps whatever it held.
        /// </summary>
        private void SetGraphCustom()
        {
            List<decimal> daySaleSumList = new List<decimal>();
            List<decimal> dayProfit = new List<decimal>();
            List<string> daymonth = new List<string>();

            GetSumAndTotal();
        }

        public void SetGraphMonthly()
        {
            intiZero();
            var yearnow = SelectYear;
            // ParseExact throws FormatException when SelectMonth is not a month name in the
            // current culture; RefreshList catches and logs it, leaving the chart unchanged.
            var monthnow = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture).Month;
            int daysCount = DateTime.DaysInMonth(yearnow, monthnow);

            // The first window starts on the 1st. With the setter times, March 2024
            // runs from 1 Mar 12:01 AM to 7 Mar 11:59 PM.
            SFromDate = new DateTime(yearnow, monthnow, 1);
            SToDate = new DateTime(yearnow, monthnow, 7);
            GetSumAndTotal();
            Week1Sum = Sum;
            Week1Total = Total;

            // Each window ends at 11:59 PM of day 7, 14 or 21, and the next one starts at 12:01 AM
            // of the following day.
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
            // The last window runs to the final day of the month, so "Last Week" covers 7 to 10
            // days depending on the month.
            SToDate = new DateTime(yearnow, monthnow, daysCount);
            GetSumAndTotal();
            Week4Sum = Sum;
            Week4Total = Total;

            // A final full-month query, so Sum, Total, Filter and the printed report cover day 1
            // to the last day, not just the last bucket.
            SFromDate = new DateTime(yearnow, monthnow, 1);
            SToDate = new DateTime(yearnow, monthnow, daysCount);
            GetSumAndTotal();

            SeriesCollection seriesCollection = new();
            // The int casts truncate toward zero; each Week Sum is already a whole number because
            // CaluclateSum truncates it.
            seriesCollection.Add(new ColumnSeries
            {
                Title = EXPENSE,
                Values = new LiveCharts.ChartValues<int>
                                    { (int) Week1Sum,
                                     (int) Week2Sum,
                                     (int) Week3Sum,
                                     (int) Week4Sum},
            });

            MonthlySeriesCollection = seriesCollection;
            // Label order matches the four values above: days 1-7, 8-14, 15-21 and 22 to the end.
            MonthlyLabels = new[] { "Frist Week", "Second Week", "Third Week", "Last Week" };
            MonthlyFormatter = value => value.ToString("N");
            SetVisibility();
        }
        /// <summary>
        /// Plots one column per day for the selected week of SelectMonth/SelectYear. Each day's
        /// window runs from 12:01 AM of day i to 11:59 PM of the same day.
        /// </summary>
        public void SetGraphWeekly()
        {
            intiZero();
            var yearnow = SelectYear;
            var monthnow = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture).Month;
            int daysCount = DateTime.DaysInMonth(yearnow, monthnow);

            List<decimal> daySaleSumList = new List<decimal>();
            List<decimal> dayProfit = new List<decimal>();
            List<string> daymonth = new List<string>();


            // Loops from start up to end - 1. The weeks are days 1-7, 8-14, 15-21 and 22 to the
            // last day, the same as the Monthly buckets.
            void GetWeekDay(int start, int end)
            {
                for (int i = start; i < end; i++)
                {
                    SFromDate = new DateTime(yearnow, monthnow, i);
                    SToDate = new DateTime(yearnow, monthnow, i);
                    GetSumAndTotal();
                    // The label is the window's end date.
                    daymonth.Add((SToDate).ToString("dd/MM"));
                    daySaleSumList.Add(Sum);
                    dayProfit.Add(Total);
                }
                // Calculate Week Total
                Sum = daySaleSumList.Sum();
                Total = dayProfit.Sum();
            }

            // SelectWeek holds one string, so at most one of these four branches runs; any other
            // text leaves every list empty and the chart blank.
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
                // The end is exclusive, hence daysCount + 1: a 30-day month loops days 22 through
                // 30, nine days.
                GetWeekDay(22, daysCount + 1);
            }


            List<int> sumList = new List<int>();

            for (int i = 0; i < daySaleSumList.Count; i++)
            {
                // Convert.ToInt32 rounds to nearest, with ties to even, so 2.5 becomes 2 and 3.5
                // becomes 4; the daily sums are already whole numbers after CaluclateSum.
                sumList.Add(Convert.ToInt32(daySaleSumList[i]));
            }

            List<int> profitTotalList = new List<int>();
            for (int i = 0; i < dayProfit.Count; i++)
            {
                profitTotalList.Add(Convert.ToInt32(dayProfit[i]));
            }
            IChartValues daySumValues = new ChartValues<int>();

            foreach (int item in sumList)
            {
                daySumValues.Add(item);
            }

            IChartValues profitList = new ChartValues<int>();

            foreach (int item in profitTotalList)
            {
                profitList.Add(item);
            }
            SeriesCollection seriesCollection = new();
            seriesCollection.Add(new ColumnSeries
            {
                Title = EXPENSE,
                Values = daySumValues
            });

            WeeklySeriesCollection = seriesCollection;
            WeeklyLabels = daymonth.ToArray();
            WeeklyFormatter = value => value.ToString("N");
            SetVisibility();
        }

        private bool IsFirstWeek()
        {
            return SelectWeek == "1st Week";
        }

        /// <summary>
        /// Sets the query type to Expense, then counts synchronously, so Sum, Total and Cost hold
        /// the current window's figures when this call returns.
        /// </summary>
        public void GetSumAndTotal()
        {
            // Writing the field directly makes the TransactionType property return Expense for the
            // ListHead call in the overload below.
            _transactionType = TransactionType.Expense;
            GetSumAndTotal(GetTotalCountSync());
        }

        /// <summary>
        /// Asks for a page as large as the match count, starting at _startingIndex, so one call
        /// fetches every head in the window when the index is 0. It then prices each head's body
        /// lines to build Cost.
        /// </summary>
        private void GetSumAndTotal(int result)
        {
            // A count of 0, also returned when the count query fails, asks ListHead for a page of
            // zero rows.
            _numberOfRecords = result;
            List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);
            Sum = 0;
            Total = 0;
            Cost = 0;
            TotalDiscount = 0;
            // CaluclateSum truncates, so a TotalPrice sum of 1234.75 leaves Sum at 1234.
            Sum = CaluclateSum();
            Sumgst = List.Select(x => x.Head.GST).Sum();
            // Materialised with ToList so the loop below works on the ids from this query, not on
            // a later List.
            ints = List.Select(x => x.Head.Id).ToList();
            foreach (var item in ints)
            {
                var transactionBodyListEntity = _manageTransactions.ListBody(item);
                var body = transactionBodyListEntity.Select(x => new { x.Body.ProductId, x.Body.Quantity }).ToList();
                var quantitylist = transactionBodyListEntity.Select(x => (x.Body.Quantity)).ToList();
                foreach (var bodysIng in body)
                {
                    var listproductEntities = _manageProducts.GetProductById(bodysIng.ProductId);
                    // FirstOrDefault gives the type's default when the product lookup returns
                    // nothing.
                    var costPrice = listproductEntities.Select(x => x.CostPrice).FirstOrDefault();
                    var DiscountPercentage = listproductEntities.Select(x => x.Discount).FirstOrDefault();
                    var lineCost = costPrice * bodysIng.Quantity;
                    // Discount is a percentage of the line cost: cost price 50 with quantity 4
                    // gives 200, and a 10 percent discount gives 20.
                    var DiscountAmount = (DiscountPercentage * lineCost) / 100;
                    TotalDiscount += DiscountAmount;
                    Cost = (lineCost) + Cost;
                }
            }
            // GST is added once for the whole window and the summed discounts are subtracted. With
            // Sum 1000, line costs 600, GST 50 and discount 20, Cost is 630 and Total is 370.
            Cost = Cost + Sumgst;
            Cost = Cost - TotalDiscount;
            Total = Sum - Cost;
        }

        /// <summary>
        /// Daily covers the selected to-date only, and plots the total as one truncated column
        /// labelled with the weekday.
        /// </summary>
        public void SetGraphDaily()
        {
            // The from-date setter resets the time to 12:01 AM, so this gives a window from 12:01
            // AM to 11:59 PM on the to-date's day. In Daily this assignment does not refresh.
            SFromDate = SToDate;
            GetSumAndTotal();
            SeriesCollection seriesCollection = new()
            {
                new ColumnSeries
                {
                    Title = EXPENSE,
                    Values = new LiveCharts.ChartValues<int>
                                        { (int) Sum}
                }
            };

            DailySeriesCollection = seriesCollection;

            // DayOfWeek.ToString returns the enum name, so the label is an English weekday name
            // whatever the current culture.
            Labels = new[] { _stoDate.DayOfWeek.ToString() };

            Formatter = value => value.ToString("N");
        }

        /// <summary>
        /// The same "N" format as the chart formatters: with en-US settings, 1234 becomes 1,234.00.
        /// </summary>
        private string FormateString(double value)
        {
            return value.ToString("N");
        }
        #region  Current Repots

        /// <summary>
        /// The setter shows the matching chart panel first and then recomputes; the four accepted
        /// values are the strings in _reportTypeList.
        /// </summary>
        public string ReportType
        {
            get { return _reportType; }
            set
            {
                SetProperty(ref _reportType, value);
                SetVisibility();
                RefreshList(null);
            }
        }

        /// <summary>
        /// These strings must match the literals tested in RefreshList and SetVisibility exactly,
        /// or the chosen type draws nothing and shows no panel.
        /// </summary>
        public List<string> _reportTypeList = new List<string>() { DAILY, "Weekly", "Monthly", CUSTOM };
        public List<string> ReportTypeList { get => _reportTypeList; }

        #region  Month

        public List<string> ListMonth
        {
            get { return _listMonth; }
            set { SetProperty(ref _listMonth, value); }
        }

        /// <summary>
        /// Month names come from the current culture, the culture SetGraphMonthly and
        /// SetGraphWeekly parse SelectMonth with.
        /// </summary>
        public void AllMonth()
        {
            // A local list that shares the field's name; the field is only updated through the
            // ListMonth setter below.
            List<string> _listMonth = new List<string>();
            for (int i = 1; i <= 12; i++)
            {
                _listMonth.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i).ToString());
            }
            ListMonth = _listMonth;
        }

        /// <summary>
        /// Every change refreshes, even in Daily or Custom where SetGraphDaily and SetGraphCustom
        /// do not read the month.
        /// </summary>
        public string SelectMonth
        {
            get { return _selectMonth; }
            set
            {
                SetProperty(ref _selectMonth, value);
                RefreshList(null);
                SetVisibility();
            }
        }

        #endregion Month

        #region  Year

        public List<int> _listYear = new List<int>() { 2023, 2024, 2025, 2026, 2027, 2028, 2029, 2030 };

        public List<int> ListYear
        {
            get { return _listYear; }
        }

        /// <summary>
        /// Like SelectMonth, a change refreshes whatever the report type; only Weekly and Monthly
        /// read the year.
        /// </summary>
        public int SelectYear
        {
            get { return _selectYear; }
            set
            {
                SetProperty(ref _selectYear, value);
                RefreshList(null);
                SetVisibility();
            }
        }

        #endregion Year

        #region  Week

        public List<string> _listWeek = new List<string>() { "1st Week", "2nd Week", "3rd Week", "4th Week" };

        public List<string> ListWeek
        {
            get { return _listWeek; }
        }

        /// <summary>
        /// Must be one of the four strings in _listWeek for SetGraphWeekly to plot anything.
        /// </summary>
        public string SelectWeek
        {
            get { return _selectWeek; }
            set
            {
                SetProperty(ref _selectWeek, value);
                RefreshList(null);
                SetVisibility();
            }
        }

        #endregion Week

        #region  Visibility

        public Visibility DailyVisibility
        {
            get { return _dailyVisibility; }
            set
            {
                SetProperty(ref _dailyVisibility, value);
            }
        }

        public Visibility WeeklyVisibility
        {
            get { return _weeklyVisibility; }
            set
            {
                SetProperty(ref _weeklyVisibility, value);
            }
        }

        public Visibility MonthlyVisibility
        {
            get { return _monthlyVisibility; }
            set
            {
                SetProperty(ref _monthlyVisibility, value);
            }
        }

        public Visibility CustomVisibility
        {
            get { return _customVisibility; }
            set
            {
                SetProperty(ref _customVisibility, value);
            }
        }

        public void HideAll()
        {
            DailyVisibility = Visibility.Collapsed;
            WeeklyVisibility = Visibility.Collapsed;
            MonthlyVisibility = Visibility.Collapsed;
            CustomVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Collapses all four panels and then shows at most one, chosen by exact match on
        /// ReportType.
        /// </summary>
        public void SetVisibility()
        {
            HideAll();
            if (ReportType == DAILY)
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
            if (ReportType == CUSTOM)
            {
                CustomVisibility = Visibility.Visible;
            }
        }

        #endregion Visibility

        #endregion  Current Repots

        #region Report Ui

        /// <summary>
        /// Starts as the enum name All, which Enum.Parse in GetSortData accepts as it stands;
        /// Initialize replaces it.
        /// </summary>
        private string _selTransactionStatus = TransactionStatus.All.ToString();

        private string _searchText = string.Empty;

        /// <summary>
        /// The text is converted back to a TransactionStatus by replacing spaces with underscores,
        /// so "Select Status" would become Select_Status. Text that does not parse makes the
        /// refresh throw, and the exception is caught and logged.
        /// </summary>
        public string SelTransactionStatus
        {
            get { return _selTransactionStatus; }
            set
            {
                SetProperty(ref _selTransactionStatus, value);
                RefreshList(null);
            }
        }

        public bool IsFocusNewRow
        {
            get { return _isFocusNewRow; }
            set { SetProperty(ref _isFocusNewRow, value); }
        }

        /// <summary>
        /// Stores the search text, rebuilds Filter around it and refreshes the base list; a null
        /// parameter leaves _searchText null.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                string? searchText = parameter?.ToString();
                _searchText = searchText;
                Filter = GetSortData();
                RefreshUserControlList();
            }
            catch (Exception ex)
            { log.Error($"TransactionsViewModel-FilterItems", ex); }
        }

        private int _startingIndex;
        /// <summary>
        /// Initial page size; GetRecordsBy sets it to the page size it is given, and GetSumAndTotal
        /// sets it to the full match count.
        /// </summary>
        private int _numberOfRecords = 3;
        private IFileConfig _fileConfig;
        private ICommonFuncDI _commonFuncDI;
        private IManagePartners _managePartner;

        /// <summary>
        /// Builds a filter covering the first half of the base class's _fromDate to _toDate span.
        /// The cast truncates whole days and the division is integer, so a 9.6-day span gives 9
        /// days and ends the filter 4 days after _fromDate.
        /// </summary>
        private PagingControlProject.SortData GetSortDataFrist()
        {
            var timeSpan = _toDate - _fromDate;
            var totalDays = (int)timeSpan.TotalDays;
            var firstDate = _fromDate.AddDays(totalDays / 2);
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Date", System.ComponentModel.ListSortDirection.Descending, _searchText)
            {
                FromDate = _fromDate,
                ToDate = firstDate,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_"))
            };
            return sortData;
        }

        /// <summary>
        /// Builds the query from the backing fields, so it sees the times the date setters applied.
        /// A null status text reaches Enum.Parse as null, which throws and is caught by the caller.
        /// </summary>
        private PagingControlProject.SortData GetSortData()
        {
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Date", System.ComponentModel.ListSortDirection.Descending, _searchText)
            {
                FromDate = _sfromDate,
                ToDate = _stoDate,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus?.Replace(" ", "_")),
                TransactionType = TransactionType.Purchase
            };
            return sortData;
        }

        /// <summary>
        /// Same query as GetTotalCountSync, but awaited; it also overwrites Filter, and returns 0
        /// after logging any exception.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                var filter = GetSortData();
                Filter = filter;
                return await _manageTransactions.ListHeadCountAsync(filter, _transactionType);
            }
            catch (Exception ex) { log.Error($"TransactionsViewModel-GetTotalCount", ex); return 0; }
        }

        /// <summary>
        /// Rebuilds and stores Filter from the current window before counting; any failure is
        /// logged and yields 0.
        /// </summary>
        public int GetTotalCountSync()
        {
            try
            {
                var filter = GetSortData();
                Filter = filter;
                return _manageTransactions.ListHeadCount(filter, _transactionType);
            }
            catch (Exception ex)
            { log.Error($"TransactionsViewModel-GetTotalCount", ex); return 0; }
        }

        /// <summary>
        /// Paging callback. It updates List, Sum and Cost as side effects and always returns an
        /// empty collection. Cost is reset before each page.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                // These values are kept; GetSumAndTotal later starts its own query at this
                // _startingIndex.
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                List = _manageTransactions.ListHead(startingIndex, numberOfRecords, sortData, TransactionType);
                Sum = CaluclateSum();
                // Left as a lazy query over List; the foreach below enumerates it.
                ints = List.Select(x => x.Head.Id);
                Cost = 0;
                foreach (var item in ints)
                {
                    var result = _manageTransactions.ListBody(item).Select(x => x.Body.ProductId).ToList();
                    foreach (var item2 in result)
                    {
                        // Adds one cost price per body line, leaving out quantity, GST and
                        // discount, unlike the pricing loop in GetSumAndTotal.
                        var CostPrice = _manageProducts.GetProductById(item2).Select(x => x.CostPrice).FirstOrDefault();
                        Cost = Cost + CostPrice;
                    }
                }
                return new List<object>();
            }
            catch (Exception ex) { log.Error($"TransactionsViewModel-GetRecordsBy", ex); return new List<object>(); }
        }

        /// <summary>
        /// Stores the exact decimal total in Sum, then returns it truncated toward zero; callers
        /// assign the result back, so Sum ends as a whole number.
        /// </summary>
        private int CaluclateSum()
        {
            Sum = List.Select(x => x.Head.TotalPrice).Sum();
            return (int)Sum;
        }

        /// <summary>
        /// Puts the sum of TotalPrice into Cost and returns it truncated.
        /// </summary>
        private int CaluclateSumcost()
        {
            Cost = List.Select(x => x.Head.TotalPrice).Sum();
            return (int)Cost;
        }

        /// <summary>
        /// Head ids from the latest query, as the string keys passed to ListBody.
        /// </summary>
        public IEnumerable<string> ints { get; set; }
        public IEnumerable<decimal> gsts { get; set; }

        /// <summary>
        /// This override and DeleteItem and EditItem below do nothing, so the base table's add,
        /// delete and edit actions have no effect on this view.
        /// </summary>
        protected override void NewItem(object parameter)
        {
        }

        public Red_Inventory_Management.Model.EditItemModel<ProductListEntity> editItemModel { get; set; }

        #endregion Report Ui

        protected override void DeleteItem(object parameter)
        {
        }

        protected override void EditItem(object parameter)
        {
        }
    }

    #endregion Properties
}
