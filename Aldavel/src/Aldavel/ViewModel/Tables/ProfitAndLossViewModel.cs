/*
 * Builds sales and profit figures for a sales report and turns them into LiveCharts column series
 * for four modes: Daily, Weekly, Monthly and Custom. Changing ReportType, the year, month, week or
 * status, or the date range calls RefreshList, which picks the graph method for the current mode.
 * Each graph method moves SFromDate and SToDate over one or more windows and calls GetSumAndTotal
 * once per window. GetSumAndTotal loads the sale heads in that window, prices every line to get
 * Sum, costs every line through IManageProducts to get Cost, and sets Total as the profit. List,
 * Sum, Total, Cost and the two dates are shared and overwritten by each window, so graph methods
 * copy the results into per-week or per-day values before moving on, and SetVisibility shows only
 * the panel of the current mode.
 */
namespace Aldavel.ViewModel.Tables
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Media;

    using Autofac;
    using BusinessLayer.Interface;
    using BusinessLayer;
    using CommonLib;
    using CommunityToolkit.Mvvm.Input;
    using DataLayer;
    using EntityLayer;
    using LiveCharts;
    using LiveCharts.Wpf;
    using PagingControlProject;
    using PagingControlProject.Custom_Control;

    using Red_Inventory_Management.Model;
    using Common;
    using System.Windows;
    using Aldavel.GenerateHtml;

    /// <summary>
    /// Paging view model for the profit and loss screen. Service points back at this same instance;
    /// it is set in Initialize and again on every refresh. GetTotalCount and GetRecordsBy serve the
    /// pages.
    /// </summary>
    public class ProfitAndLossViewModel : TableModel<TransactionHeadListEntity>, IPageControlContract
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private IManageProducts _manageProducts;

        private IManageTransactions _manageTransactions;

        /// <summary>
        /// Backing fields of the chart bindings; each graph method replaces its whole collection
        /// rather than editing it.
        /// </summary>
        public SeriesCollection _dailySeriesCollection;
        public SeriesCollection _MonthlySeriesCollection;
        public SeriesCollection _WeeklySeriesCollection;
        public string[] _weeklyLabels;

        public SeriesCollection _CustomSeriesCollection;
        public string[] _CustomLabels;
        decimal _PriceWithGst;
        decimal _sumgst;
        decimal _sum;


        /// <summary>
        /// Set by GetSumAndTotal: the TotalPrice sum of the window's sales, and the cash and UPI
        /// totals of its sale returns.
        /// </summary>
        decimal _totalSaleWitTax;
        decimal _totalCash;
        decimal _totalUPI;

        /// <summary>
        /// Sale and profit of each week of the selected month, filled by SetGraphMonthly and
        /// cleared by intiZero.
        /// </summary>
        decimal _Week1Sum;
        decimal _Week2Sum;
        decimal _Week3Sum;
        decimal _Week4Sum;

        decimal _Day1Sum;
        decimal _Day2Sum;
        decimal _Day3Sum;
        decimal _Day4Sum;
        decimal _Day5Sum;
        decimal _Day6Sum;
        decimal _Day7Sum;

        decimal _Day1Total = 0;
        decimal _Day2Total = 0;
        decimal _Day3Total = 0;
        decimal _Day4Total = 0;
        decimal _Day5Total = 0;
        decimal _Day6Total = 0;
        decimal _Day7Total = 0;
        decimal _cost;
        decimal _total;
        decimal _Week1Total;
        decimal _Week2Total;
        decimal _Week3Total;
        decimal _Week4Total;
        int _isShowReferenceReceiptNumber;
        int _hideColumnForPayment;
        public string _summaryPageText = "Profit And Loss Report";

        public string SummaryPageText { get { return _summaryPageText; } }

        private TransactionType _transactionType;

        public SeriesCollection DailySeriesCollection
        {
            get { return this._dailySeriesCollection; }
            set
            {
                SetProperty(ref _dailySeriesCollection, value);
            }
        }

        public string[] Labels { get; set; }
        public Func<double, string> Formatter { get; set; }

        public SeriesCollection MonthlySeriesCollection
        {
            get { return this._MonthlySeriesCollection; }
            set
            {
                SetProperty(ref _MonthlySeriesCollection, value);
            }
        }

        public string[] MonthlyLabels { get; set; }
        public Func<double, string> MonthlyFormatter { get; set; }

        public SeriesCollection WeeklySeriesCollection
        {
            get { return this._WeeklySeriesCollection; }
            set
            {
                SetProperty(ref _WeeklySeriesCollection, value);
            }
        }

        public string[] WeeklyLabels
        {
            get { return this._weeklyLabels; }
            set
            {
                SetProperty(ref _weeklyLabels , value);
            }
        }

        public Func<double, string> WeeklyFormatter { get; set; }




        public SeriesCollection CustomSeriesCollection
        {
            get { return this._CustomSeriesCollection; }
            set
            {
                SetProperty(ref _CustomSeriesCollection, value);
            }
        }

        public string[] CustomLabels
        {
            get { return this._CustomLabels; }
            set
            {
                SetProperty(ref _CustomLabels, value);
            }
        }

        public Func<double, string> CustomFormatter { get; set; }

        /// <summary>
        /// The initializers skip the setters, so these start at midnight; Initialize then assigns
        /// both through the setters.
        /// </summary>
        public DateTime _stoDate = DateTime.Today;
        public DateTime _sfromDate = DateTime.Today;
        public int _purchaseTotal;
        public int _saleTotal;
        public int _profitTotal;
        public string _customTitle;
        public bool Monthlycheck;
        public decimal TotalDiscount;

        /// <summary>
        /// The order matters because the status, year, month, report type and week setters each
        /// call RefreshList. ReportType is still null for the first of those calls, so they only
        /// rebuild Filter. Setting ReportType to Daily draws the first graph and SelectWeek draws
        /// it again. AllMonth runs before SelectMonth, so the selected name is already in
        /// ListMonth.
        /// </summary>
        private void Initialize()
        {
            SToDate = DateTime.Today;
            SFromDate = DateTime.Today.AddDays(-1);
            Service = this;
            SelTransactionStatus = TransactionStatus.All.GetEnumDescription();
            SelectYear = DateTime.Now.Year;
            AllMonth();
            SelectMonth = string.Format("{0:MMMM}", DateTime.Now);
            ReportType = "Daily";
            SelectWeek = "1st Week";
            SetVisibility();
        }

        /// <summary>
        /// Each read returns a new command; running it replaces Filter with the chosen SortData.
        /// </summary>
        public RelayCommand<SortData> SortCommand
        {
            get
            {
                return new RelayCommand<SortData>((sort) =>
                {
                    Filter = sort;
                });
            }
        }

        /// <summary>
        /// The services are stored before Initialize because its setters already query them through
        /// RefreshList. The constructor then refreshes once more and stamps EndDate with the
        /// current time.
        /// </summary>
        public ProfitAndLossViewModel(IManageProducts manageProducts,
            IManageTransactions manageTransactions)
        {
            this._manageProducts = manageProducts;
            this._manageTransactions = manageTransactions;
            Initialize();

            RefreshList(null);
            EndDate = DateTime.Now;
        }

        /// <summary>
        /// Holds the SortData given to ListHead. GetSumAndTotal, RefreshList, FilterItems and
        /// GetTotalCount each rebuild it from the current dates, status and search text.
        /// </summary>
        public object Filter
        {
            get { return filter; }
            set
            {
                SetProperty(ref filter, value);
            }
        }

        public ProfitAndLossViewModel Service { get; set; }

        /// <summary>
        /// Sort used until the first refresh: by Date, newest first.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending);

        public decimal PriceWithGst
        {
            get { return _PriceWithGst; }
            set
            {
                SetProperty(ref _PriceWithGst , value);
            }
        }
        public decimal Sumgst
        {
            get { return _sumgst; }
            set
            {
                SetProperty(ref _sumgst , value);
            }
        }
        public decimal Sum
        {
            get { return _sum; }
            set
            {
                SetProperty(ref _sum , value);
            }
        }

        public decimal TotalSaleWitTax
        {
            get { return _totalSaleWitTax; }
            set
            {
                SetProperty(ref _totalSaleWitTax, value);
            }
        }

        public decimal TotalCash
        {
            get { return _totalCash; }
            set
            {
                SetProperty(ref _totalCash, value);
            }
        }

        public decimal TotalUPI
        {
            get { return _totalUPI; }
            set
            {
                SetProperty(ref _totalUPI, value);
            }
        }

        public decimal Week1Sum
        {
            get { return _Week1Sum; }
            set
            {
                SetProperty(ref _Week1Sum , value);
            }
        }
        public decimal Week2Sum
        {
            get { return _Week2Sum; }
            set
            {
                SetProperty(ref  _Week2Sum , value);
            }
        }
        public decimal Week3Sum
        {
            get { return _Week3Sum; }
            set
            {
                SetProperty(ref _Week3Sum , value);
            }
        }
        public decimal Week4Sum
        {
            get { return _Week4Sum; }
            set
            {
                SetProperty(ref _Week4Sum , value);
            }
        }


        public decimal Day1Sum
        {
            get { return _Day1Sum; }
            set
            {
                SetProperty(ref _Day1Sum , value);
            }
        }
        public decimal Day2Sum
        {
            get { return _Day2Sum; }
            set
            {
                SetProperty(ref _Day2Sum , value);
            }
        }
        public decimal Day3Sum
        {
            get { return _Day3Sum; }
            set
            {
                SetProperty(ref  _Day3Sum , value);
            }
        }
        public decimal Day4Sum
        {
            get { return _Day4Sum; }
            set
            {
                SetProperty(ref _Day4Sum , value);
            }
        }
        public decimal Day5Sum
        {
            get { return _Day5Sum; }
            set
            {
                SetProperty(ref _Day5Sum , value);
            }
        }
        public decimal Day6Sum
        {
            get { return _Day6Sum; }
            set
            {
                SetProperty(ref _Day6Sum , value);
            }
        }
        public decimal Day7Sum
        {
            get { return _Day7Sum; }
            set
            {
                SetProperty(ref _Day7Sum , value);
            }
        }

        public decimal Day1Total
        {
            get { return _Day1Total; }
            set { SetProperty(ref _Day1Total , value); }
        }
        public decimal Day2Total
        {
            get { return _Day2Total; }
            set { SetProperty(ref _Day2Total , value); }
        }
        public decimal Day3Total
        {
            get { return _Day3Total; }
            set { SetProperty(ref _Day3Total,value); }
        }
        public decimal Day4Total
        {
            get { return _Day4Total; }
            set {SetProperty(ref _Day4Total , value); }
        }
        public decimal Day5Total
        {
            get { return _Day5Total; }
            set { SetProperty(ref _Day5Total , value); }
        }
        public decimal Day6Total
        {
            get { return _Day6Total; }
            set { SetProperty(ref _Day6Total,value); }
        }
        public decimal Day7Total
        {
            get { return _Day7Total; }
            set { SetProperty(ref _Day7Total , value); }
        }
        public decimal Cost
        {
            get { return _cost; }
            set { SetProperty(ref _cost , value); }
        }
        public decimal Total
        {
            get { return _total; }
            set { SetProperty(ref _total , value); }
        }

        public decimal Week1Total
        {
            get
            {
                return _Week1Total;
            }
            set
            {
                SetProperty(ref _Week1Total, value);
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
                SetProperty(ref _Week2Total, value);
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
                SetProperty(ref _Week3Total, value);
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
                SetProperty(ref _Week4Total, value);

            }
        }

        public int IsShowReferenceReceiptNumber
        {
            get { return _isShowReferenceReceiptNumber; }
            set
            {
                SetProperty(ref _isShowReferenceReceiptNumber, value);
            }
        }

        public int HideColumnForPayment
        {
            get { return _hideColumnForPayment; }
            set
            {
                SetProperty(ref _hideColumnForPayment, value);
            }
        }

        /// <summary>
        /// Clears the figures the monthly and weekly graphs build from. If no week branch matches
        /// in SetGraphWeekly, Sum and Total keep these zeros. TotalSaleWitTax, TotalCash and
        /// TotalUPI are not cleared here; GetSumAndTotal overwrites them.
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

        public DateTime SToDate
        {
            get
            {
                return _stoDate;
            }
            set
            {
                value = CommonFunc.GetDateTime1159PM(value);
                SetProperty(ref _stoDate, value);
                // Only Daily and Custom refresh on a new end date. The weekly and monthly windows
                // write this property many times per graph and depend on it not refreshing in
                // their modes.
                if (ReportType == "Daily")
                {
                    RefreshList(null);
                }
                if (ReportType == "Custom")
                {
                    RefreshList(null);
                }

            }
        }

        public TransactionType TransactionType
        {
            get { return _transactionType; }
            set
            {
                _transactionType = value;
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
                value = CommonFunc.GetDateTime1159PM(value);
                SetProperty(ref _sfromDate, value);

                // Only Custom refreshes here. SetGraphDaily sets this date during a Daily refresh,
                // and refreshing at that point would call RefreshList from inside itself.
                if (ReportType == "Custom")
                {
                    RefreshList(null);

                }
            }
        }

        /// <summary>
        /// The fromDate and toDate arguments are not read; RefreshList works from SFromDate and
        /// SToDate. Errors are logged and not rethrown.
        /// </summary>
        protected override void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
            try
            {
                RefreshList(null);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-FilterDateRange", ex);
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
                SetProperty(ref _purchaseTotal, value);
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
                SetProperty(ref _saleTotal, value);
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
                SetProperty(ref _profitTotal, value);
            }
        }

        /// <summary>
        /// Draws the graph for ReportType; a null or unknown type draws nothing but still rebuilds
        /// Filter. Reset is inverted, so its value differs after every call. Any exception from the
        /// services, month parsing or an int conversion is logged and not rethrown, so a failed
        /// refresh can leave figures from the windows that ran before it.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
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
                    SetGraphWeekly(_selectMonth, _selectYear, _selectWeek);
                }
                if (ReportType == "Custom")
                {
                    SetGraphCustom();
                }
                Service = this;
                Filter = GetSortData();
                Reset = !Reset;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-RefreshList", ex);
            }
        }

        public string CustomTitle
        {
            get { return _customTitle; }
            set
            {
                SetProperty(ref _customTitle, value);
            }
        }

        /// <summary>
        /// Custom mode computes its totals in one GetSumAndTotal call over SFromDate..SToDate. It
        /// leaves the results in Sum, Total, Cost and the payment totals.
        /// </summary>
        private void SetGraphCustom()
        {
              

            var SumList = new List<decimal>();
            var totalList = new List<decimal>();
            var yearList = new List<string>();
          
          

            GetSumAndTotal();

        }


        /// <summary>
        /// Splits the selected month into four windows and runs GetSumAndTotal for each one. Sum
        /// and Total are copied into Week1..Week4 before the next window overwrites them. In
        /// Monthly mode the date writes refresh nothing; if this is called while ReportType is
        /// Daily or Custom, each SToDate write would start a nested RefreshList.
        /// </summary>
        public void SetGraphMonthly()
        {


            intiZero();


            // Find year and month name

            int yearnow = SelectYear;
            // SelectMonth is parsed with the current culture, the one AllMonth fills the list with.
            int monthnow = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture).Month;
            int days_in_this_month = DateTime.DaysInMonth(yearnow, monthnow);
            SFromDate = new DateTime(yearnow, monthnow, 1);
            // The first window starts the day before the 1st. Both date setters move the value to
            // 11:59 PM, so each window opens at the end of its start day.
            SFromDate = SFromDate.AddDays(-1);
            SToDate = new DateTime(yearnow, monthnow, 7);
            GetSumAndTotal();
            Week1Sum = Sum;

            Week1Total = Total;
            SFromDate = new DateTime(yearnow, monthnow, 7);
            SToDate = new DateTime(yearnow, monthnow, 14);
            GetSumAndTotal();

            Week2Sum = Sum;

            Week2Total = Total;
            SFromDate = new DateTime(yearnow, monthnow, 14);
            SToDate = new DateTime(yearnow, monthnow, 21);
            GetSumAndTotal();

            Week3Sum = Sum;

            Week3Total = Total;
            // Each window opens where the previous one closed. Weeks 1 to 3 span seven days each,
            // and week 4 runs to the last day: ten days in a 31-day month, seven in a 28-day one.
            SFromDate = new DateTime(yearnow, monthnow, 21);
            SToDate = new DateTime(yearnow, monthnow, days_in_this_month);
            GetSumAndTotal();

            Week4Sum = Sum;

            Week4Total = Total;
            // This final pass spans from two days before the 1st to the last day. After the method
            // returns, Sum, Total, Cost and the payment totals describe that whole span, not week
            // 4.
            SFromDate = new DateTime(yearnow, monthnow, 1);
            SFromDate = SFromDate.AddDays(-2);
            SToDate = new DateTime(yearnow, monthnow, days_in_this_month);
            GetSumAndTotal();


            // The int casts drop the fraction toward zero: a weekly profit of 250.75 becomes 250
            // and -10.5 becomes -10.
            var monthSaleSumvAlue = new SeriesCollection()
            {
                new ColumnSeries
                {
                    Title = "Sale",
                    Values = new ChartValues<int> { (int)Week1Sum,(int)Week2Sum,(int)Week3Sum,(int)Week4Sum }
                },

                new ColumnSeries
                {
                    Title = "Profit",
                    Values = new ChartValues<int>{ (int)Week1Total,(int)Week2Total,(int)Week3Total,(int)Week4Total },
                    Fill = new SolidColorBrush(_profitColor)
                }
            };
            MonthlySeriesCollection = monthSaleSumvAlue;
            MonthlyLabels = new[] { "Frist Week", "Second Week", "Third Week", "Last Week" };
            // N prints the axis value with group separators and two decimals in the current
            // culture, for example 1234 as 1,234.00 under an English culture.
            MonthlyFormatter = value => value.ToString("N");
            SetVisibility();
        }


        /// <summary>
        /// Draws one Sale bar and one Profit bar for each day of the chosen week, pricing each day
        /// in its own GetSumAndTotal window. monthName must parse as a full month name in the
        /// current culture, or ParseExact throws and RefreshList logs it.
        /// </summary>
        public void SetGraphWeekly(string monthName, int year, string week)
        {
            intiZero();

            int yearnow = year;
            DateTime monthTime = DateTime.ParseExact(monthName, "MMMM", CultureInfo.CurrentCulture);
            int monthnow = monthTime.Month;
            int days_in_this_month = DateTime.DaysInMonth(yearnow, monthnow);



            List<decimal> daySaleSumList = new List<decimal>();
            List<decimal> dayProfit = new List<decimal>();
            List<string> daymonth = new List<string>();
            // Runs one window for each i from start to end-1, each closing at 11:59 PM on day i+1;
            // the bar is labelled with that closing day. Week 2 (7, 14) gives the 8th to the 14th.
            // Week 4 (21, last day) gives the 22nd to the last day, ten bars in a 31-day month.
            // After the loop, Sum and Total hold the week's totals.
            void GetWeekDay(int start, int end)
            {
                var isFirst = false;
                for (int i = start; i < end; i++)
                {

                    SFromDate = new DateTime(yearnow, monthnow, i);
                    SToDate = new DateTime(yearnow, monthnow, i + 1);
                    // On day 1 the window is moved back one day, so it ends on the 1st, and i is
                    // reset to 0, so the loop then runs 1, 2, ... as usual. The isFirst flag stops
                    // this from happening more than once. Week 1 therefore gets a bar for the 1st.
                    if (i == 1 && !isFirst)
                    {
                        SFromDate = SFromDate.AddDays(-1);
                        SToDate = SToDate.AddDays(-1);
                        isFirst = true;
                        i = 0;
                    }
                    GetSumAndTotal();
                    daymonth.Add(SToDate.ToString("dd/MM"));
                    daySaleSumList.Add(Sum);
                    dayProfit.Add(Total);
                }
                Sum = daySaleSumList.Sum();
                Total = dayProfit.Sum();
            }

            //Caluclate  sales and profit
            if (IsFirstWeek(week))
            {
                
                // The week argument chooses only this first branch; the other three compare
                // SelectWeek. RefreshList passes _selectWeek as week, so on that path both agree.
                GetWeekDay(1, 7);
            }
            if (SelectWeek == "2nd Week")
            {
               
               
                GetWeekDay(7, 14);
            }
            if (SelectWeek == "3rd Week")
            {
                
                GetWeekDay(14, 21);
            }
            if (SelectWeek == "4th Week")
            {
               
                GetWeekDay(21, days_in_this_month);
            }




            // Convert.ToInt32 rounds to the nearest whole number with ties going to the even one
            // (10.5 to 10, 11.5 to 12). The daily and monthly charts truncate instead. A value
            // outside the int range throws OverflowException.
            List<int> SumList = new List<int>();
            for (int i = 0; i < daySaleSumList.Count; i++)
            {
                SumList.Add(Convert.ToInt32(daySaleSumList[i]));
            }
            List<int> totalList = new List<int>();
            for (int i = 0; i < dayProfit.Count; i++)
            {
                totalList.Add(Convert.ToInt32(dayProfit[i]));
            }

            IChartValues Sumval = new ChartValues<int>();
            foreach (var item in SumList)
            {
                Sumval.Add(item);
            }


            IChartValues profit = new ChartValues<int>();
            foreach (var item in totalList)
            {
                profit.Add(item);
            }

            var sumvals = new SeriesCollection()
                {
                    new ColumnSeries
                    {
                        Title = "Sale",
                        Values = Sumval,
                    },
                    new ColumnSeries
                    {
                        Title = "Profit",
                        Values = profit,
                        Fill = new SolidColorBrush(_profitColor),

                    }
                };
            WeeklySeriesCollection = sumvals;
            WeeklyLabels = daymonth.ToArray();
            WeeklyFormatter = value => value.ToString("N");
            SetVisibility();
        }

        private bool IsFirstWeek(string week)
        {
            
            return week == "1st Week";
        }

        /// <summary>
        /// Computes the figures for the SFromDate..SToDate window and stores them in shared
        /// properties: List, Sum, Sumgst, TotalSaleWitTax, TotalCash, TotalUPI, ints, Cost and
        /// Total. Each call overwrites the previous window's results. Every head costs one ListBody
        /// call for Sum and another for Cost, plus one GetProductById per line, so the weekly chart
        /// repeats this work for every day.
        /// </summary>
        public void GetSumAndTotal()
        {

            // The Mandi branch below divides by cfl, so the commission rate is applied as a
            // percentage.
            int cfl = 100;
            _transactionType = TransactionType.Sale;
            // With int.MaxValue, ListHead returns the whole window as one page; the field keeps
            // that value until GetRecordsBy sets a page size again. _startingIndex is whatever the
            // pager last stored, and 0 before that.
            _numberOfRecords = int.MaxValue;
            // Filter is rebuilt from the current SFromDate/SToDate range, which the weekly and
            // monthly windows set without a RefreshList.
            Filter = GetSortData();
            // This replaces List, which CaluclateSum and the loops below read.
            List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);

            Sum = 0;
            Total = 0;
            Cost = 0;
            TotalDiscount = 0;


            // CaluclateSum sets Sum to the exact total, but its int result is then stored back
            // into Sum, so the fraction is dropped: line prices adding to 1,250.75 leave Sum at
            // 1250.
            Sum = CaluclateSum();
            Sumgst = List.Select(x => x.Head.GST).Sum();

            TotalSaleWitTax = List.Sum(x => x.Head.TotalPrice);

            // Sale returns use the same Filter, with TransactionType.SaleReturn as the type
            // argument, and only their TotalPrice is summed by payment type. Returns with any
            // payment type other than Cash or UPI count in neither total.
            var saleReturn = _manageTransactions.ListHead(_startingIndex, int.MaxValue, Filter, TransactionType.SaleReturn);

            TotalCash = saleReturn.Where(x => x.Head.PaymentType == PaymentType.Cash).Sum(x => x.Head.TotalPrice);
            TotalUPI = saleReturn.Where(x => x.Head.PaymentType == PaymentType.UPI).Sum(x => x.Head.TotalPrice);


            // ints keeps the Ids of this window's sale heads as a list.
            ints = List.Select(x => x.Head.Id).ToList();
            foreach (var item in List.Select(x => x.Head).ToList())
            {
                var transBodyList = _manageTransactions.ListBody(item.Id);
                var allProdIds = transBodyList.Select(x => new { ProductId = x.Body.ProductId, Quantity = x.Body.Quantity }).ToList();
                var allQty = transBodyList.Select(x => x.Body.Quantity).ToList();

                foreach (var prodId in allProdIds)
                {
                    // Only the first product found for an Id is used, and a line whose product is
                    // missing adds nothing to Cost. The cost uses the line's quantity as text, the
                    // product's own Discount, and the head's MarkForGST and TransactionType.
                    var products = _manageProducts.GetProductById(prodId.ProductId).FirstOrDefault();
                    if (products != null)
                    {
                        decimal sumPrice = BusinessLayer.CommonBusniess.GetSumPriceForProfitNLoss(products, prodId.Quantity.ToString(), item.MarkForGST,
                            true, products.Discount.ToString(), item.TransactionType);
                        Cost = sumPrice + Cost;
                    }



                 

                }
            }

            // For any store type other than Mandi, profit is sales minus cost: Sum 1250 and Cost
            // 1000 give Total 250.
            if (Common.CommonInfo.StoreType != Common.CommonInfo.StoreTypes.Mandi.GetEnumDescription())
            {
                Total = Sum - Cost;
            }
            else
            {
                // In Mandi stores, profit is a commission instead. The rate comes from the first
                // line of the first head and is applied to the TotalPrice of every head. A total
                // of 5000 at rate 2 gives 5000 * 2 / 100 = 100. The ?? turns a null product into
                // 0, and with no heads Total stays at the 0 set above.
                if (List.Count > 0)
                {
                    var id = List.FirstOrDefault().Head.Id;
                    var commisiion = _manageTransactions.ListBody(id).FirstOrDefault().Body.Commission;
                    var total = List.Sum(s => s.Head.TotalPrice);
                    var CostPrice = total * commisiion;
                    Total = (CostPrice / cfl) ?? 0;
                }
            }

            // A negative Total shows as IndianRed; zero or any profit shows as LightGreen.
            if (Total < 0)
            {
                BackgroundColor = Brushes.IndianRed;
            }
            else
            {
                BackgroundColor = Brushes.LightGreen;
            }

        }


        public DateTime _endDate;



        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                SetProperty(ref _endDate, value);
            }
        }

        public void SetGraphDaily()
        {
            // Daily mode covers the day of SToDate alone: the window opens at the end of the day
            // before. Setting SFromDate here does not refresh again, because in Daily mode only
            // the SToDate setter calls RefreshList.
            SFromDate = SToDate.AddDays(-1);


            GetSumAndTotal();
            // The bars cast Sum and Total to int, so any fraction of Total is dropped toward zero.
            var dailysales = new SeriesCollection()
                {
                    new ColumnSeries
                    {
                        Title = "Sale",
                        Values = new ChartValues<int> {(int) Sum},
                    },

                    new ColumnSeries
                    {
                        Title = "Profit",
                        Values = new ChartValues<int>{(int) Total},
                        Fill = new SolidColorBrush(_profitColor),
                    }
                };

            DailySeriesCollection = dailysales;
            // The single pair of bars is labelled with the weekday name of SToDate.
            Labels = new[] { _stoDate.DayOfWeek.ToString()};
            Formatter = value => value.ToString("N");
        }

        string FormateString(double value)
        {
            return value.ToString("N");
        }

        public string _reportType;
        /// <summary>
        /// Changing the mode shows its panel first and then recomputes. The graph methods read
        /// SelectYear, SelectMonth and SelectWeek, so switching mode alone draws with whatever
        /// those already hold.
        /// </summary>
        public string ReportType
        {
            get
            {
                return this._reportType;
            }
            set
            {
                SetProperty(ref _reportType, value);
                SetVisibility();
                RefreshList(null);
            }
        }

        /// <summary>
        /// These strings must match exactly the comparisons in RefreshList and SetVisibility.
        /// </summary>
        public List<string> _reportTypeList = new List<string>()
        {
            "Daily",
            "Weekly",
            "Monthly",
            "Custom"
        };

        public List<string> ReportTypeList
        {
            get
            {
                return this._reportTypeList;
            }
        }

        public List<string> _listMonth;

        public List<string> ListMonth
        {
            get
            {
                return this._listMonth;
            }
            set
            {
                SetProperty(ref _listMonth, value);
            }
        }

        /// <summary>
        /// Takes the month names for indexes 1 to 12 from the current culture's format info and
        /// replaces ListMonth with them.
        /// </summary>
        public void AllMonth()
        {
            List<string> monthList = new List<string>();
            for (int i = 1; i <= 12; i++)
            {
                monthList.Add(DateTimeFormatInfo.CurrentInfo.GetMonthName(i).ToString());
            }

            ListMonth = monthList;
        }

        public string _selectMonth;

        /// <summary>
        /// Each change recomputes the graph for the current mode, even Daily and Custom, which
        /// don't read the month; the year and week setters behave the same way.
        /// </summary>
        public string SelectMonth
        {
            get
            {
                return this._selectMonth;
            }
            set
            {
                SetProperty(ref _selectMonth, value);
                RefreshList(null);
                SetVisibility();
            }

        }
        /// <summary>
        /// Years offered by ListYear; Initialize sets SelectYear to the current year whether or not
        /// it is in this list.
        /// </summary>
        public List<int> _listYear = new List<int>()
        {
            2020,
            2021,
            2022,
            2023,
            2024,
            2025,
            2026,
            2027,
            2028,
            2029,
            2030,
        };

        public List<int> ListYear
        {
            get
            {
                return this._listYear;
            }
        }

        public int _selectYear = 0;

        public int SelectYear
        {
            get
            {
                return this._selectYear;
            }
            set
            {
                SetProperty(ref _selectYear, value);
                RefreshList(null);
                SetVisibility();
            }
        }

        /// <summary>
        /// SetGraphWeekly and IsFirstWeek compare these names as exact strings.
        /// </summary>
        public List<string> _listWeek = new List<string>()
        {
            "1st Week",
            "2nd Week",
            "3rd Week",
            "4th Week",
        };

        public List<string> ListWeek
        {
            get
            {
                return this._listWeek;
            }
        }

        public string _selectWeek = "";

        public string SelectWeek
        {
            get
            {
                return this._selectWeek;
            }
            set
            {
                SetProperty(ref _selectWeek, value);
                RefreshList(null);
                SetVisibility();
            }
        }

        public Visibility _dailyVisibility;
        public Visibility _weeklyVisibility;
        public Visibility _monthlyVisibility;
        public Visibility _customVisibility;



        public Visibility DailyVisibility
        {
            get
            {
                return this._dailyVisibility;
            }
            set
            {
                SetProperty(ref _dailyVisibility, value);
            }
        }

        public Visibility WeeklyVisibility
        {
            get
            {
                return this._weeklyVisibility;
            }
            set
            {
                SetProperty(ref _weeklyVisibility, value);
            }
        }

        public Visibility MonthlyVisibility
        {
            get
            {
                return this._monthlyVisibility;
            }
            set
            {
                SetProperty(ref _monthlyVisibility, value);
            }
        }

        public Visibility CustomVisibility
        {
            get
            {
                return this._customVisibility;
            }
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

        private Brush _backgroundColor = Brushes.LightGreen;
        /// <summary>
        /// Has the same RGB as Brushes.LightGreen and fills every Profit column.
        /// </summary>
        private Color _profitColor = Color.FromRgb(144, 238, 144);

        public Brush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor != value)
                {
                    SetProperty(ref _backgroundColor, value);
                }
            }
        }

        /// <summary>
        /// Collapses all four panels and shows the one for ReportType. A null or unknown type shows
        /// the Monthly panel, even though RefreshList draws no graph for it.
        /// </summary>
        public void SetVisibility()
        {
            HideAll();
            if (ReportType == "Daily")
            {
                DailyVisibility = Visibility.Visible;
            }
            else if (ReportType == "Weekly")
            {
                WeeklyVisibility = Visibility.Visible;
            }
            else if (ReportType == "Monthly")
            {
                MonthlyVisibility = Visibility.Visible;
            }
            else if (ReportType == "Custom")
            {
                CustomVisibility = Visibility.Visible;
            }
            else
            {
                MonthlyVisibility = Visibility.Visible;
            }

        }

        private string _selTransactionStatus = TransactionStatus.All.ToString();

        /// <summary>
        /// GetSortData turns this text into a TransactionStatus by replacing spaces with
        /// underscores. A change refreshes the current mode.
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

        private bool _isFocusNewRow;
        public bool IsFocusNewRow
        {
            get { return _isFocusNewRow; }
            set
            {
                SetProperty(ref _isFocusNewRow, value);
            }
        }

        /// <summary>
        /// A null parameter clears the search text; otherwise its ToString() becomes the search
        /// text used in every later SortData, including the graphs' queries.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                _searchText = parameter == null ? null : parameter.ToString();
                Filter = GetSortData();
                RefreshUserControlList();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-FilterItems", ex);
            }
        }

        string _searchText;
        /// <summary>
        /// Builds a filter for the first half of the _fromDate.._toDate range. The whole days
        /// between the two dates are halved, rounding down, so an 11-day gap gives 5 and ToDate
        /// lands 5 days after _fromDate.
        /// </summary>
        private SortData GetSortDataFrist()
        {
            TimeSpan diff = this._toDate - this._fromDate;
            int daysDiffCount = (int)diff.TotalDays;
            int middleDay = daysDiffCount / 2;
            DateTime middleDate = _fromDate.AddDays(middleDay);


            SortData data = new SortData("Date", ListSortDirection.Descending, _searchText)
            {
                FromDate = _fromDate,
                ToDate = middleDate,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_"))
            };
            return data;
        }

        /// <summary>
        /// Turns the current state into the SortData that every query uses: Date descending, the
        /// search text, SFromDate..SToDate, the status and a fixed Sale type. A status with no
        /// matching member makes Enum.Parse throw ArgumentException, and a null status throws
        /// ArgumentNullException; the callers' catch blocks log these.
        /// </summary>
        private SortData GetSortData()
        {
            SortData data = new SortData("Date", ListSortDirection.Descending, _searchText)
            {
                FromDate = _sfromDate,
                ToDate = _stoDate,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus?.Replace(" ", "_")),
                TransactionType = TransactionType.Sale,
                
            };
            return data;
        }


        /// <summary>
        /// Counts the heads matching the current filter for _transactionType, which GetSumAndTotal
        /// sets to Sale. On failure it logs and reports 0.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                Filter = sortData;
                var count = await _manageTransactions.ListHeadCountAsync(sortData, _transactionType);

                return count;
            }
            catch (Exception ex)
            {

                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }
        int _startingIndex;
        int _numberOfRecords = 3;
        /// <summary>
        /// Stores the paging position, which GetSumAndTotal later reuses as its starting index, and
        /// loads that page into List. Sum and Cost are rebuilt from it, replacing the window totals
        /// GetSumAndTotal left. Cost adds the CostPrice of the product on each line, or 0 when no
        /// product is found. It returns an empty list on both success and failure.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                List = _manageTransactions.ListHead(startingIndex, numberOfRecords, sortData, TransactionType);
                // Here Sum and Cost are built only from the current page.
                Sum = CaluclateSum();
                Cost = 0;
                // Unlike in GetSumAndTotal, ints here is a deferred Select over this page's List,
                // not a materialized list.
                ints = List.Select(x => x.Head.Id);
                foreach (var item in ints)
                {
                    var prodIds = _manageTransactions.ListBody(item).Select(x => x.Body.ProductId).ToList();

                    foreach (var prodId in prodIds)
                    {
                        var costPrice = _manageProducts.GetProductById(prodId).Select(x => x.CostPrice).FirstOrDefault();
                        Cost += costPrice;
                    }
                }
                return new List<object>();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }
        /// <summary>
        /// Prices every line of every head in List with CommonCalucation.GetSumPrice, using the
        /// head's MarkForGST and the line's own quantity and discount as text. It stores the exact
        /// decimal in Sum and returns it truncated to int; an empty List gives 0.
        /// </summary>
        int CaluclateSum()
        {
            var total = decimal.Zero;
            foreach (var data in List)
            {
                foreach (var item in _manageTransactions.ListBody(data.Head.Id))
                {
                    var sum = CommonCalucation.GetSumPrice(item, item.Body.Quantity.ToString(), data.Head.MarkForGST,
                         true, item.Body.Discount.ToString(),_transactionType);
                    total += sum;
                }
            }

            Sum = total;
            return (int)Sum;
        }
        /// <summary>
        /// Puts the TotalPrice sum of List into Cost and returns it truncated to int.
        /// </summary>
        int CaluclateSumcost()
        {
            Cost = List.Select(x => x.Head.TotalPrice).Sum();
            return (int)Cost;
        }
        public IEnumerable<string> ints { get; set; }
        public IEnumerable<decimal> gsts { get; set; }

        /// <summary>
        /// Adding, deleting and editing rows do nothing on this report.
        /// </summary>
        protected override void NewItem(object parameter)
        {
        }

        public EditItemModel<ProductListEntity> editItemModel { get; set; }

        protected override void DeleteItem(object parameter)
        {
        }

        protected override void EditItem(object parameter)
        {
        }
    }
}
