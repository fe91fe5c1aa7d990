/*
 * Declares the GSTR1 period helper contract. Each quarter method takes the starting year of the
 * financial year, returns that quarter's month numbers and sets the matching range through its out
 * parameters.
 */
using System;
using System.Collections.Generic;

namespace TelveVex
{
    public interface IGSTR1ViewModelHelper
    {
        List<int> FirstQuarter(int yearCur, out DateTime fromDate, out DateTime toDate);
        List<int> SecondQuarter(int yearCur, out DateTime fromDate, out DateTime toDate);
        List<int> ThirdQuarter(int yearCur, out DateTime fromDate, out DateTime toDate);
        List<int> FourthQuarter(int yearCur, out DateTime fromDate, out DateTime toDate);
        List<int> SelectSingleMonth(string year, string monthName, out DateTime fromDate, out DateTime toDate);
        DateTime ToDateEnd(int yearCur, int month, int day);
        DateTime FromDateStart(int yearCur, int month, int day);
        int GetMonthNumber(string month);
    }
}
