/*
 * Builds purchase reports for a WPF view. The selected report type (Daily, Weekly, Monthly or
 * Custom) decides how RefreshList cuts the chosen dates into windows, and GetSumAndTotal prices
 * each window: it counts the matching purchase heads, loads them all, and derives Sum, Cost and
 * Total from head prices, GST and product cost prices. The date, year, month, week, status and
 * report-type setters each call RefreshList, so changing any of them reruns the report. The report
 * methods share state through SFromDate, SToDate, Filter, List, Sum and Total. Each one sets a
 * window, calls GetSumAndTotal, and copies Sum and Total out before moving the window. The results
 * feed LiveCharts column series, labels and formatters, and SetVisibility shows the one panel that
 * matches the report type.
 */
using CommonLib;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using BusinessLayer.Interface;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DataLayer;
using EntityLayer;
using LiveCharts;
using LiveCharts.Wpf;
using Red_Inventory_Management.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Aldavel.Utility;

namespace Aldavel.ViewModel.Tables
{
    /// <summary>
    /// Sets Service to itself in Initialize and in RefreshList, so bindings that read Service reach
    /// this same instance.
    /// </summary>
    public class PurchaseReportViewModel : TableModel<TransactionHeadListEntity>, IPageControlContract
    {
        private readonly IManageProducts _manageProducts;
        private readonly IManageTransactions _manageTransactions;
        /// <summary>
        /// Title given to each column series this class builds (daily, weekly and monthly).
        /// </summary>
        private const string PURCHASE = "Purchase";
        /// <summary>
        /// Backing fields for the chart series. The matching properties raise change notification,
        /// so bound charts see a newly assigned collection.
        /// </summary>
        public SeriesCollection _dailySeriesCollection;
        public SeriesCollection _MonthlySeriesCollection;
        public SeriesCollection _WeeklySeriesCollection;
        public string[] _weeklyLabels;
        public SeriesCollection _CustomSeriesCollection;
        public string[] _CustomLabels;
        /// <summary>
        /// Created on first use by StartDebounceSearch with a 600 ms interval and reused after
        /// that.
        /// </summary>
        private DispatcherTimer? _debounceTimer;
        

        public PurchaseReportViewModel(IManageProducts manageProducts, IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
            _manageProducts = manageProducts;

            Initialize();
            // Initialize has already refreshed several times through its setters. This call runs
            // the Daily report once more, with every field in place.
            RefreshList(null);
        }
        public  string _summaryPageText="Purchase Report";
        public string SummaryPageText => _summaryPageText;

        public  SeriesCollection DailySeriesCollection
        {
            get => _dailySeriesCollection;
            set
            {
                SetProperty(ref _dailySeriesCollection, value);
            }
        }

        /// <summary>
        /// Axis labels and value formatter for the daily chart, set by SetGraphDaily. As
        /// auto-properties they raise no change notification of their own.
        /// </summary>
        public string[] Labels { get; set; }
        public Func<double, string> Formatter { get; set; }

        public  SeriesCollection MonthlySeriesCollection
        {
            get => _MonthlySeriesCollection;
            set
            {
                SetProperty(ref _MonthlySeriesCollection, value);
            }
        }

        /// <summary>
        /// Labels and formatter for the monthly chart, set by SetGraphMonthly without change
        /// notification.
        /// </summary>
        public string[] MonthlyLabels { get; set; }
        public Func<double, string> MonthlyFormatter { get; set; }

        public SeriesCollection WeeklySeriesCollection
        {
            get => _WeeklySeriesCollection;
            set
            {
                SetProperty(ref _WeeklySeriesCollection, value);
            }
        }

        public string[] WeeklyLabels
        {
            get => _weeklyLabels;
            set
            {
                SetProperty(ref _weeklyLabels, value);
            }
        }
        public Func<double, string> WeeklyFormatter { get;  set; }

        public SeriesCollection CustomSeriesCollection
        {
            get => _CustomSeriesCollection;
            set
            {
                SetProperty(ref _CustomSeriesCollection, value);
            }
        }

        public string[] CustomLabels
        {
            get => _CustomLabels;
            set
            {
                SetProperty(ref _CustomLabels, value);
            }
        }
        public Func<double, string> CustomFormatter { get;  set; }

        /// <summary>
        /// Sets the starting filter values through their property setters, so each assignment that
        /// calls RefreshList runs a report with whatever is set so far. While ReportType is still
        /// null, no report branch is taken. SelectMonth is set before ReportType, so a later switch
        /// to Monthly or Weekly finds a month to parse. The report is then set to Daily, which
        /// reads only SToDate.
        /// </summary>
        private void Initialize()
        {
            // ReportType is still null here, so neither date setter triggers a refresh yet.
            SToDate = DateTime.Today;
            SFromDate = DateTime.Today.AddDays(-1);
            Service = this;
            // The status is stored as the text CommonFunc.GetEnumDescription returns. GetSortData
            // replaces spaces with underscores before calling Enum.Parse, so this text must match
            // a member name once converted.
            SelTransactionStatus = CommonFunc.GetEnumDescription(TransactionStatus.All);
            SelectYear = DateTime.Now.Year;
            AllMonth();
            // The month name is formatted in the current culture, and SetGraphMonthly and
            // SetGraphWeekly parse it with the current culture.
            SelectMonth = string.Format("{0:MMMM}", DateTime.Now);
            ReportType = "Daily";
            SelectWeek = "1st Week";
            SetVisibility();
        }




        /// <summary>
        /// A new RelayCommand is created each time this property is read. Executing it only
        /// replaces Filter with the given sort data.
        /// </summary>
        public RelayCommand<SortData> SortCommand => new(sort =>
        {
            Filter = sort;
        });

        /// <summary>
        /// The default sort is by Date, descending, with no search text. RefreshList and
        /// GetTotalCount replace it with a dated SortData.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending, null);
        public object Filter
        {
            get => filter;
            set => SetProperty(ref filter, value);
        }

        /// <summary>
        /// Restarts a 600 ms countdown on every call, so the search runs only after the calls stop
        /// for that long. The Tick handler stops the timer before searching so it does not tick
        /// again.
        /// </summary>
        private void StartDebounceSearch()
        {
            _debounceTimer?.Stop();

            if (_debounceTimer == null)
            {
                _debounceTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(600) // Debounce period
                };
            }

            _debounceTimer.Tick += async (s, e) =>
            {
                _debounceTimer.Stop();
                await PerformSearchAsync();
            };

            _debounceTimer.Start();
        }

        /// <summary>
        /// Fetches the first page using the current Filter and page size. GetRecordsBy is
        /// synchronous, so this finishes without yielding.
        /// </summary>
        private async Task PerformSearchAsync()
        {
            GetRecordsBy(0, _numberOfRecords, Filter);
        }

        public PurchaseReportViewModel Service { get; set; }
        private decimal _PriceWithGst;
        public decimal PriceWithGst
        {
            get => _PriceWithGst;
            set
            {
                SetProperty(ref _PriceWithGst, value);
            }
        }

        /// <summary>
        /// Sum of GST over the heads loaded by the last GetSumAndTotal. It is added into Cost.
        /// </summary>
        private decimal _sumgst;
        public decimal Sumgst
        {
            get => _sumgst;
            set
            {
                SetProperty(ref _sumgst, value);
            }
        }
        /// <summary>
        /// Sum of head TotalPrice for the current window, truncated to a whole number by
        /// CaluclateSum. The report methods read it right after each GetSumAndTotal.
        /// </summary>
        private decimal _sum;
        public decimal Sum
        {
            get => _sum;
            set
            {
                SetProperty(ref _sum, value);
            }
        }
        /// <summary>
        /// Week bucket results written by SetGraphMonthly. The four Sum values feed the monthly
        /// columns, and the Total counterparts hold Sum minus Cost for the same windows.
        /// </summary>
        private decimal _Week1Sum;
        public decimal Week1Sum
        {
            get => _Week1Sum;
            set
            {
                SetProperty(ref _Week1Sum, value);
            }
        }
        private decimal _Week2Sum;
        public decimal Week2Sum
        {
            get => _Week2Sum;
            set
            {
                SetProperty(ref _Week2Sum, value);
            }
        }
        private decimal _Week3Sum;
        public decimal Week3Sum
        {
            get => _Week3Sum;
            set
            {
                SetProperty(ref _Week3Sum, value);
            }
        }
        private decimal _Week4Sum;
        public decimal Week4Sum
        {
            get => _Week4Sum;
            set
            {
                SetProperty(ref _Week4Sum, value);
            }
        }

        private decimal _Day1Sum;
        public decimal Day1Sum
        {
            get => _Day1Sum;
            set
            {
                SetProperty(ref _Day1Sum, value);
            }
        }
        private decimal _Day2Sum;
        public decimal Day2Sum
        {
            get => _Day2Sum;
            set
            {
                SetProperty(ref _Day2Sum, value);
            }
        }
        private decimal _Day3Sum;
        public decimal Day3Sum
        {
            get => _Day3Sum;
            set
            {
                SetProperty(ref _Day3Sum, value);
            }
        }
        private decimal _Day4Sum;
        public decimal Day4Sum
        {
            get => _Day4Sum;
            set
            {
                SetProperty(ref _Day4Sum, value);
            }
        }
        private decimal _Day5Sum;
        public decimal Day5Sum
        {
            get => _Day5Sum;
            set
            {
                SetProperty(ref _Day5Sum, value);
            }
        }
        private decimal _Day6Sum;
        public decimal Day6Sum
        {
            get => _Day6Sum;
            set
            {
                SetProperty(ref _Day6Sum, value);
            }
        }
        private decimal _Day7Sum;
        public decimal Day7Sum
        {
            get => _Day7Sum;
            set
            {
                SetProperty(ref _Day7Sum, value);
            }
        }

        private decimal _Day1Total;
        public decimal Day1Total
        {
            get => _Day1Total;
            set
            {
                SetProperty(ref _Day1Total, value);
            }
        }
        private decimal _Day2Total;
        public decimal Day2Total
        {
            get => _Day2Total;
            set
            {
                SetProperty(ref _Day2Total, value);
            }
        }
        private decimal _Day3Total;
        public decimal Day3Total
        {
            get => _Day3Total;
            set
            {
                SetProperty(ref _Day3Total, value);
            }
        }
        private decimal _Day4Total;
        public decimal Day4Total
        {
            get => _Day4Total;
            set
            {
                SetProperty(ref _Day4Total, value);
            }
        }
        private decimal _Day5Total;
        public decimal Day5Total
        {
            get => _Day5Total;
            set
            {
                SetProperty(ref _Day5Total, value);
            }
        }
        private decimal _Day6Total;
        public decimal Day6Total
        {
            get => _Day6Total;
            set
            {
                SetProperty(ref _Day6Total, value);
            }
        }
        private decimal _Day7Total;
        public decimal Day7Total
        {
            get => _Day7Total;
            set
            {
                SetProperty(ref _Day7Total, value);
            }
        }
        /// <summary>
        /// GetSumAndTotal sets this to cost price times quantity, plus GST, minus product
        /// discounts. GetRecordsBy sets it to a plain total of cost prices.
        /// </summary>
        private decimal _cost;
        public decimal Cost
        {
            get => _cost;
            set
            {
                SetProperty(ref _cost, value);
            }
        }
        /// <summary>
        /// Sum minus Cost, as computed by GetSumAndTotal. SetGraphWeekly overwrites it with the
        /// total of its daily values.
        /// </summary>
        private decimal _total;
        public decimal Total
        {
            get => _total;
            set
            {
                SetProperty(ref _total, value);
            }
        }
        private decimal _Week1Total;
        public decimal Week1Total
        {
            get => _Week1Total;
            set
            {
                SetProperty(ref _Week1Total, value);
            }
        }
        private decimal _Week2Total;
        public decimal Week2Total
        {
            get => _Week2Total;
            set
            {
                SetProperty(ref _Week2Total, value);
            }
        }
        private decimal _Week3Total;
        public decimal Week3Total
        {
            get => _Week3Total;
            set
            {
                SetProperty(ref _Week3Total, value);
            }
        }
        private decimal _Week4Total;
        public decimal Week4Total
        {
            get => _Week4Total;
            set
            {
                SetProperty(ref _Week4Total, value);
            }
        }
        private int _isShowReferenceReceiptNumber;
        public int IsShowReferenceReceiptNumber
        {
            get => _isShowReferenceReceiptNumber;
            set => SetProperty(ref _isShowReferenceReceiptNumber, value);
        }

        private int _hideColumnForPayment;
        public int HideColumnForPayment
        {
            get => _hideColumnForPayment;
            set => SetProperty(ref _hideColumnForPayment, value);
        }
        /// <summary>
        /// GetSumAndTotal sets this to Purchase before every count. The property setter raises no
        /// change notification.
        /// </summary>
        private TransactionType _transactionType;

        public TransactionType TransactionType
        {
            get => _transactionType;
            set
            {
                _transactionType = value;
            }
        }

        public DateTime _stoDate = DateTime.Today;
        public DateTime SToDate
        {
            get => _stoDate;
            set
            {
                // Each date goes through GetDateTime1159PM before it is stored, so every window
                // boundary carries that normalised time.
                value = value.GetDateTime1159PM();
                SetProperty(ref _stoDate, value);

                // In Daily and Custom modes, every assignment reruns the whole report.
                // SetGraphDaily and SetGraphCustom never assign SToDate, which keeps this from
                // recursing. The Weekly and Monthly reports assign it freely because neither mode
                // refreshes here.
                if (ReportType == "Daily")
                    RefreshList(null);
                if (ReportType == "Custom")
                    RefreshList(null);
            }
        }


        public DateTime _sfromDate = DateTime.Today;
        public DateTime SFromDate
        {
            get => _sfromDate;
            set
            {
                // The start date is also pushed to 11:59 PM, so the start day itself is mostly
                // excluded. This is why the report methods step the start back one day.
                value = value.GetDateTime1159PM();
                SetProperty(ref _sfromDate, value);
                // Only Custom refreshes on a start-date change, so SetGraphDaily can move the
                // start date without re-entering RefreshList.
                if (ReportType == "Custom")
                    RefreshList(null);
            }
        }

        /// <summary>
        /// The dates passed in are not used; the report reads SFromDate and SToDate instead. Errors
        /// are logged and swallowed.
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

        public int _purchaseTotal;
        public int PurchaseTotal
        {
            get => _purchaseTotal;
            set => SetProperty(ref _purchaseTotal, value);
        }

        public int _saleTotal;
        public int SaleTotal
        {
            get => _saleTotal;
            set => SetProperty(ref _saleTotal, value);
        }

        public int _profitTotal;
        public int ProfitTotal
        {
            get => _profitTotal;
            set => SetProperty(ref _profitTotal, value);
        }
        /// <summary>
        /// Zeroes the sums, week buckets, cost and GST before a weekly or monthly run, so buckets
        /// that are not recomputed show zero. The Day properties are not touched.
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
        /// Runs the report for the current ReportType, then rebuilds Filter from the dates the
        /// report left behind and flips Reset. A null or unknown type runs no report but still
        /// rebuilds Filter. Any exception, such as a month name that fails to parse, is logged and
        /// the remaining steps are skipped.
        /// </summary>
        protected override void RefreshList(object? parameter)
        {
            try
            {
                if (ReportType == "Daily")
                    SetGraphDaily();
                if (ReportType == "Monthly")
                    SetGraphMonthly();
                if (ReportType == "Weekly")
                    SetGraphWeekly();
                if (ReportType == "Custom")
                    SetGraphCustom();
                Service = this;

                // After a Monthly run this covers the whole month, and after a Weekly run it
                // covers only the last day window, because the report methods leave SFromDate and
                // SToDate where their final step put them.
                Filter = GetSortData();
                Reset = !Reset;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-RefreshList", ex);
            }
        }

        public string? _customTitle;
        public string? CustomTitle
        {
            get => _customTitle;
            set => SetProperty(ref _customTitle, value);
        }




        /// <summary>
        /// Computes Sum and Total over the user's own SFromDate to SToDate window. No custom series
        /// or labels are built here.
        /// </summary>
        private void SetGraphCustom()
        {
            List<decimal> daySaleSumList = new();
            List<decimal> dayProfit = new();
            List<string> daymonth = new();
            GetSumAndTotal();
        }


        public bool Monthlycheck = false;

        /// <summary>
        /// Splits the selected month into four windows and records each window's Sum and Total in
        /// the week properties, then computes the whole month. Called while ReportType is Daily or
        /// Custom, each SToDate assignment here would re-enter RefreshList.
        /// </summary>
        public void SetGraphMonthly()
        {
            intiZero();
            int yearnow = SelectYear;
            // SelectMonth is parsed as a current-culture month name. AllMonth fills the list
            // from the current culture, so the two must match for the parse to succeed.
            DateTime date = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture);
            int monthnow = date.Month;
            // For February 2024 this is 29, so the last window runs from the 21st to the 29th.
            int totaldaysinmonth = DateTime.DaysInMonth(yearnow, monthnow);
            SFromDate = new DateTime(yearnow, monthnow, 1);
            // The start is moved back one day, matching the one-day shift used for day 1 in the
            // weekly view.
            SFromDate = SFromDate.AddDays(-1);
            SToDate = new DateTime(yearnow, monthnow, 7);
            GetSumAndTotal();
            // GetSumAndTotal waits for the computation, so Sum holds this bucket's value.
            Week1Sum = Sum;
            Week1Total = Total;
            // Each window starts on the day the previous one ended.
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
            SFromDate = new DateTime(yearnow, monthnow, 21);
            SToDate = new DateTime(yearnow, monthnow, totaldaysinmonth);
            GetSumAndTotal();
            Week4Sum = Sum;
            Week4Total = Total;

            // The final pass over the whole month leaves Sum, Total and the date window set to the
            // full month, which RefreshList then uses for Filter.
            SFromDate = new DateTime(yearnow, monthnow, 1);
            SFromDate = SFromDate.AddDays(-1);
            SToDate = new DateTime(yearnow, monthnow, totaldaysinmonth);
            GetSumAndTotal();

            //graph
            MonthlySeriesCollection = new SeriesCollection
            {
                new ColumnSeries
                {
                    Title = PURCHASE,
                    Values = new ChartValues<int> { (int)Week1Sum,(int)Week2Sum,(int)Week3Sum,(int)Week4Sum }
                }
            };
            MonthlyLabels = new[] { "Frist Week", "Second Week", "Third Week", "Last Week" };
            // The N format groups digits and uses the current culture's number format.
            MonthlyFormatter = value => value.ToString("N");
            SetVisibility();

        }

        /// <summary>
        /// Builds one column per day of the selected week. Each window runs from 11:59 PM of day
        /// inc to 11:59 PM of day inc + 1, so weeks 1 to 4 cover days 1–7, 8–14, 15–21 and 22 to
        /// the month's last day.
        /// </summary>
        public void SetGraphWeekly()
        {
            intiZero();
            int yearnow = SelectYear;
            DateTime date = DateTime.ParseExact(SelectMonth, "MMMM", CultureInfo.CurrentCulture);
            int monthnow = date.Month;

            int totaldaysinmonth = DateTime.DaysInMonth(yearnow, monthnow);
            List<decimal> daySaleSumList = new();
            List<decimal> dayProfit = new();
            List<string> daymonth = new();

            // Walks day windows from start up to end minus one and prices each one with
            // GetSumAndTotal. For each window it collects a dd/MM label taken from the window's
            // end date, plus that window's Sum and Total. Week 1 (1, 7) gives labels 01 to 07,
            // seven columns, through the shifted first pass. Week 4 of a 31-day month (21, 31)
            // gives 22 to 31, ten columns.
            void GetWeekDay(int start, int end)
            {
                bool isFirst = false;
                for (int inc = start; inc < end; inc++)
                {
                    SFromDate = new DateTime(yearnow, monthnow, inc);
                    SToDate = new DateTime(yearnow, monthnow, inc + 1);

                    // The first pass of week 1 shifts the window back one day, to day 1 itself, and
                    // resets inc to 0. The loop increment then brings it back to 1 for day 2. The
                    // isFirst flag stops this from repeating.
                    if (inc == 1 && !isFirst)
                    {
                        SFromDate = SFromDate.AddDays(-1);
                        SToDate = SToDate.AddDays(-1);
                        isFirst = true;
                        inc = 0;
                    }

                    GetSumAndTotal();
                    daymonth.Add(SToDate.ToString("dd/MM"));
                    daySaleSumList.Add(Sum);
                    dayProfit.Add(Total);
                }
                // After the loop, Sum and Total hold the week's totals instead of the last day's.
                Sum = daySaleSumList.Sum();
                Total = dayProfit.Sum();
            }

            // Only the matching week runs. An unrecognised SelectWeek leaves the chart empty, with
            // Sum and Total at the zeros set by intiZero.
            if (IsFirstWeek())
                GetWeekDay(1, 7);
            if (SelectWeek == "2nd Week")
                GetWeekDay(7, 14);
            if (SelectWeek == "3rd Week")
                GetWeekDay(14, 21);
            if (SelectWeek == "4th Week")
                GetWeekDay(21, totaldaysinmonth);

            List<int> convertedSaleList = new List<int>();
            for (int j = 0; j < daySaleSumList.Count; j++)
            {
                // Convert.ToInt32 rounds to the nearest whole number, with halves going to even,
                // unlike the truncating casts in the daily and monthly charts. 10.5 becomes 10 and
                // 11.5 becomes 12.
                convertedSaleList.Add(Convert.ToInt32(daySaleSumList[j]));
            }
            List<int> convertedSaleList1 = new List<int>();
            for (int j = 0; j < dayProfit.Count; j++)
            {
                convertedSaleList1.Add(Convert.ToInt32(dayProfit[j]));
            }
            var purchaseValue = new ChartValues<int>();
            foreach (var item in convertedSaleList)
                purchaseValue.Add(item);
            var profitValue = new ChartValues<int>();
            foreach (var item in convertedSaleList1)
                profitValue.Add(item);

            //graph
            WeeklySeriesCollection = new SeriesCollection
            {
                new ColumnSeries
                {
                    Title = PURCHASE,
                    Values = purchaseValue
                }
            };
            WeeklyLabels = daymonth.ToArray();
            WeeklyFormatter = value => value.ToString("N");
            SetVisibility();
        }


        private bool IsFirstWeek()
        {
            if (SelectWeek == "1st Week")
                return true;
            else
                return false;
        }

        public decimal TotalDiscount;

        /// <summary>
        /// Runs the count query, waits for it, then computes totals from its result before
        /// returning, so code after this call reads the recomputed Sum and Total.
        /// </summary>
        public void GetSumAndTotal()
        {
            // Forces the purchase type, which both the count query and ListHead receive.
            _transactionType = TransactionType.Purchase;
            // Task.Run keeps the awaited count off the UI thread, so blocking with GetResult does
            // not wait on a continuation that needs the blocked thread. GetTotalCount also
            // rewrites Filter from the current dates, and ListHead below reuses that Filter.
            GetSumAndTotal(Task.Run(() => GetTotalCount()).GetAwaiter().GetResult());
        }
        private void GetSumAndTotal(int result)
        {
            // The count becomes the page size, so ListHead loads every matching head from
            // _startingIndex onward in one call. A failed count passes 0 here.
            _numberOfRecords = result;
            List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType);
            Sum = 0;
            Total = 0;
            Cost = 0;
            TotalDiscount = default;
            // CaluclateSum also assigns Sum. The int it returns is truncated, so 1500.75 is stored
            // as 1500.
            Sum = CaluclateSum();
            Sumgst = List.Select(x => x.Head.GST).Sum();
            ints = List.Select(x => x.Head.Id).ToList();
            foreach (var transaction in ints)
            {
                var transacBodyList = _manageTransactions.ListBody(transaction);
                var productId = transacBodyList.Select(x => new { x.Body.ProductId, x.Body.Quantity }).ToList();
                var quantity = transacBodyList.Select(x => x.Body.Quantity).ToList();
               

                foreach (var item in productId)
                {
                    var getProductsById = _manageProducts.GetProductById(item.ProductId);
                    // FirstOrDefault gives a cost of 0 and a discount of 0 when no product is
                    // found, so such lines add nothing.
                    var priceey = getProductsById.Select(x => x.CostPrice).FirstOrDefault();
                    var discount = getProductsById.Select(x => x.Discount).FirstOrDefault();
                    var totalpriceOfProduct = priceey * (item.Quantity);
                    // Discount is a percentage of the line cost. Cost price 100 times quantity 5
                    // gives 500, and a discount of 10 takes 50 off.
                    decimal totalDiscountInAmt = (discount * totalpriceOfProduct) / 100;
                    TotalDiscount += totalDiscountInAmt;
                    Cost = totalpriceOfProduct + Cost;
                }
            }

            // Worked through: line cost 500, GST 90 and discount 50 give a Cost of 540. With a Sum
            // of 1000, Total is 460.
            Cost += Sumgst;
            Cost -= TotalDiscount;
           
            Total = Sum  - Cost;
        }

        /// <summary>
        /// Prices the single day that ends at SToDate and shows it as one column.
        /// </summary>
        public void SetGraphDaily()
        {
            // The window runs from 11:59 PM of the day before the end date to the end date. Setting
            // SFromDate in Daily mode does not trigger a refresh, but the GetSumAndTotal call
            // below still does.
            SFromDate = SToDate.AddDays(-1);
            GetSumAndTotal();
            //graph
            DailySeriesCollection = new SeriesCollection
            {
                new ColumnSeries
                {
                    Title = PURCHASE,
                    Values = new ChartValues<int> { (int)Sum }
                }
            };
            // DayOfWeek.ToString gives the enum member name, whatever the current culture is.
            Labels = new[] { _stoDate.DayOfWeek.ToString() };
            Formatter = value => value.ToString("N");
        }
        private string FormateString(double value)
        {
            return value.ToString("N");
        }
        public string _reportType;
        public string ReportType
        {
            get => _reportType;
            set
            {
                // Switching type first updates the panels, then reruns the report for the new
                // type. Switching to Custom prices whatever window is currently set.
                SetProperty(ref _reportType, value);
                SetVisibility();
                RefreshList(null);
            }
        }

        /// <summary>
        /// RefreshList and SetVisibility compare against these exact strings.
        /// </summary>
        public List<string> _reportTypeList = new() { "Daily", "Weekly", "Monthly", "Custom" };
        public List<string> ReportTypeList => _reportTypeList;

        public List<string> _listMonth = new();
        public List<string> ListMonth
        {
            get => _listMonth;
            set => SetProperty(ref _listMonth, value);
        }

        /// <summary>
        /// Each call replaces ListMonth with a new list of twelve names, which raises one change
        /// notification.
        /// </summary>
        public void AllMonth()
        {
            List<string> months = new();
            for (int i = 1; i <= 12; i++)
            {
                months.Add(System.Globalization.DateTimeFormatInfo.CurrentInfo.GetMonthName(i).ToString());
            }
            ListMonth = months;
        }


        public string _selectMonth;
        public string SelectMonth
        {
            get => _selectMonth;
            set
            {
                // Reruns the report before updating visibility. Only the Weekly and Monthly
                // reports read the month.
                SetProperty(ref _selectMonth, value);
                RefreshList(null);
                SetVisibility();
            }
        }
        /// <summary>
        /// A fixed list of year choices. SelectYear itself is not limited to these; Initialize sets
        /// it to the current year.
        /// </summary>
        public List<int> _listYear = new() { 2023, 2024, 2025, 2026, 2027, 2028, 2029, 2030 };
        public List<int> ListYear => _listYear;
        public int _selectYear;
        public int SelectYear
        {
            get => _selectYear;
            set
            {
                SetProperty(ref _selectYear, value);
                RefreshList(null);
                SetVisibility();
            }
        }
        public List<string> _listWeek = new() { "1st Week", "2nd Week", "3rd Week", "4th Week" };
        public List<string> ListWeek => _listWeek;
        public string _selectWeek;
        public string SelectWeek
        {
            get => _selectWeek;
            set
            {
                // Must be one of the ListWeek strings for SetGraphWeekly to build a chart.
                SetProperty(ref _selectWeek, value);
                RefreshList(null);
                SetVisibility();
            }
        }
        public Visibility _dailyVisibility;
        public Visibility DailyVisibility
        {
            get => _dailyVisibility;
            set => SetProperty(ref _dailyVisibility, value);
        }
        public Visibility _weeklyVisibility;
        public Visibility WeeklyVisibility
        {
            get => _weeklyVisibility;
            set => SetProperty(ref _weeklyVisibility, value);
        }
        public Visibility _monthlyVisibility;
        public Visibility MonthlyVisibility
        {
            get => _monthlyVisibility;
            set => SetProperty(ref _monthlyVisibility, value);
        }
        public Visibility _customVisibility;
        public Visibility CustomVisibility
        {
            get => _customVisibility;
            set => SetProperty(ref _customVisibility, value);
        }
        public void HideAll()
        {
            DailyVisibility = Visibility.Collapsed;
            WeeklyVisibility = Visibility.Collapsed;
            MonthlyVisibility = Visibility.Collapsed;
            CustomVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Collapses every panel, then shows the one for ReportType. An unknown type leaves them
        /// all hidden.
        /// </summary>
        public void SetVisibility()
        {
            HideAll();
            if (ReportType == "Daily")
                DailyVisibility = Visibility.Visible;
            if (ReportType == "Weekly")
                WeeklyVisibility = Visibility.Visible;
            if (ReportType == "Monthly")
                MonthlyVisibility = Visibility.Visible;
            if (ReportType == "Custom")
                CustomVisibility = Visibility.Visible;
        }

        private string _selTransactionStatus = TransactionStatus.All.ToString();
        public string SelTransactionStatus
        {
            get { return _selTransactionStatus; }
            set
            {
                SetProperty(ref _selTransactionStatus, value);
                RefreshList(null);
            }
        }

        /// <summary>
        /// Page size. GetSumAndTotal overwrites it with the full record count, and
        /// PerformSearchAsync then reuses that count as its page size.
        /// </summary>
        private int _numberOfRecords = 3;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _isFocusNewRow;
        public bool IsFocusNewRow
        {
            get { return _isFocusNewRow; }
            set { SetProperty(ref _isFocusNewRow, value); }
        }

        private string? _searchText;
        // Function to filter the transactions by the search text
        protected override void FilterItems(object? parameter)
        {
            try
            {
                var txtSearch = parameter?.ToString();
                _searchText = txtSearch;
                Filter = GetSortData();
                RefreshUserControlList();
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-FilterItems", ex);
            }
        }
        /// <summary>
        /// Builds a filter for the first half of the _fromDate to _toDate range. From the 1st to
        /// the 11th is 10 days, so the end is the 6th. It counts whole days only, since the cast
        /// drops partial days, and it sets no transaction type.
        /// </summary>
        private SortData GetSortDataFrist()
        {
            TimeSpan timeSpan = _toDate - _fromDate;
            var days = (int)(timeSpan.TotalDays);
            var middle = _fromDate.AddDays(days / 2);
            return new SortData("Date", ListSortDirection.Descending, _searchText)
            {
                FromDate = _fromDate,
                ToDate = middle,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus.Replace(" ", "_")),
            };
        }

        /// <summary>
        /// Reads the backing fields directly, so the dates are exactly as the setters normalised
        /// them. A status with spaces maps to the enum name with underscores. A null status makes
        /// Enum.Parse throw, and the callers' catch blocks log it.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData("Date", ListSortDirection.Descending, _searchText)
            {
                FromDate = _sfromDate,
                ToDate = _stoDate,
                TransactionStatus = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), _selTransactionStatus?.Replace(" ", "_")),
                TransactionType = TransactionType.Purchase,
            };
        }



        private int _startingIndex;
        /// <summary>
        /// Counts the heads that match the current dates, status and search, and leaves Filter set
        /// to that same SortData. Returns 0 after logging if the query fails.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                Filter = sortData;
                return await _manageTransactions.ListHeadCountAsync(sortData, _transactionType);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Paging callback. It updates Sum and recomputes Cost from zero, and it always returns an
        /// empty list.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                _startingIndex = startingIndex;
                _numberOfRecords = numberOfRecords;
                List = _manageTransactions.ListHead(startingIndex, numberOfRecords, sortData, TransactionType);
                Sum = CaluclateSum();

                // ints is reassigned to a lazy query, so the foreach below evaluates it over List
                // as it stands at that point.
                ints = List.Select(x => x.Head.Id);
                Cost = 0;

                foreach (var transaction in ints)
                {
                    var getProductsBody = _manageTransactions.ListBody(transaction);
                    // This passes ProductId values to GetProductById.
                    var productId = getProductsBody.Select(x => x.Body.ProductId).ToList();
                    foreach (var prod in productId)
                    {
                        var ff = _manageProducts.GetProductById(prod);
                        var priceey = ff.Select(x => x.CostPrice).FirstOrDefault();
                        // Adds each line's cost price once, with no quantity, discount or GST,
                        // unlike GetSumAndTotal. A missing product adds 0.
                        Cost += priceey;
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
        /// Assigns the exact decimal total to Sum as a side effect, and returns it truncated toward
        /// zero.
        /// </summary>
        private int CaluclateSum()
        {
            Sum = List.Select(x => x.Head.TotalPrice).Sum();
            return (int)Sum;
        }
        /// <summary>
        /// Follows the same pattern as CaluclateSum, but writes Cost from the head prices.
        /// </summary>
        private int CaluclateSumcost()
        {
            Cost = List.Select(x => x.Head.TotalPrice).Sum();
            return (int)Cost;
        }

        /// <summary>
        /// Head ids of the last loaded List, used to fetch each transaction's body lines.
        /// </summary>
        public IEnumerable<string> ints { get; set; }
        public IEnumerable<decimal> gsts { get; set; }

        public EditItemModel<ProductListEntity> editItemModel { get; set; }
    }
}
