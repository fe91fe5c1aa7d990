/*
 * Builds month lists and start and end DateTime ranges for a financial year running April to
 * March. The first three quarter methods stay in the given year, while the fourth quarter and
 * single months January to March move to the next calendar year. FromDateStart and ToDateEnd stamp
 * each boundary with hour and minute constants from CommonInfo, with seconds 0 and 59. Callers
 * read the range from the out parameters and the month numbers from the returned list.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelveVex.GSTR1
{
    public class GSTR1ViewModelHelper : IGSTR1ViewModelHelper
    {
        #region Public Methods
        /// <summary>
        /// Covers April 1 to June 30 of yearCur; June always has 30 days, so the end day never
        /// changes with the year.
        /// </summary>
        public List<int> FirstQuarter(int yearCur, out DateTime fromDate, out DateTime toDate)
        {
            int month = 6;
            int day = DateTime.DaysInMonth(yearCur, month);
            fromDate = FromDateStart(yearCur, 4, 1);
            toDate = ToDateEnd(yearCur, month, day);

            return new() { 4, 5, 6 };
        }

        public List<int> SecondQuarter(int yearCur, out DateTime fromDate, out DateTime toDate)
        {
            int month = 9;
            int day = DateTime.DaysInMonth(yearCur, month);
            fromDate = FromDateStart(yearCur, 7, 1);
            toDate = ToDateEnd(yearCur, month, day);


            return new() { 7, 8, 9 };
        }

        public List<int> ThirdQuarter(int yearCur, out DateTime fromDate, out DateTime toDate)
        {
            int month = 12;
            int day = DateTime.DaysInMonth(yearCur, month);
            fromDate = FromDateStart(yearCur, 10, 1);
            toDate = ToDateEnd(yearCur, month, day);

            return new() { 10, 11, 12 };
        }
        public List<int> FourthQuarter(int yearCur, out DateTime fromDate, out DateTime toDate)
        {
            // January to March come after December, so both boundaries use yearCur + 1; March
            // always has 31 days, so taking the day count from yearCur gives the same result.
            int month = 3;
            int day = DateTime.DaysInMonth(yearCur, month);
            fromDate = FromDateStart(yearCur + 1, 1, 1);
            toDate = ToDateEnd(yearCur + 1, month, day);

            return new() { 1, 2, 3 };
        }

        public List<int> SelectSingleMonth(string year, string monthName, out DateTime fromDate, out DateTime toDate)
        {
            List<int> months;
            // Only the text before the first '-' is read, so "2023-24" gives 2023; text that is
            // not a number makes Convert.ToInt32 throw.
            int yearFull = Convert.ToInt32(year.Split('-')[0]);

            int month = GetMonthNumber(monthName);
            months = new() { month };
            // The day count must come from the year the month really falls in: "2023-24" with
            // "February" looks at 2024 and gets 29.
            int day = DateTime.DaysInMonth(month > 3 ? yearFull : yearFull + 1, month);

            if (month > 3)
            {
                fromDate = FromDateStart(yearFull, month, 1);
                toDate = ToDateEnd(yearFull, month, day);
                return months;
            }
            else
            {
                fromDate = FromDateStart(yearFull + 1, month, 1);
                toDate = ToDateEnd(yearFull + 1, month, day);
                return months;
            }
        }

        public int GetMonthNumber(string monthName)
        {
            // Matches the full month name in the current culture, so under English "June" gives 6;
            // any other text throws a FormatException.
            return DateTime.ParseExact(monthName, "MMMM", CultureInfo.CurrentCulture).Month;
        }

        public DateTime ToDateEnd(int yearCur, int month, int day)
        {
            new DateTime(yearCur, month, 1).ToString("MMM",
                          CultureInfo.InvariantCulture);

            return new DateTime(yearCur, month, day, CommonInfo.TO_DATE_HOUR, CommonInfo.TO_DATE_MINUTE, 59);
        }

        public DateTime FromDateStart(int yearCur, int month, int day)
        {
            return new DateTime(yearCur, month, day, CommonInfo.FROM_DATE_HOUR, CommonInfo.FROM_DATE_MINUTE, 0);
        }
        #endregion
    }
}
