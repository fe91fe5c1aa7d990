/*
 * Orders receipt numbers by their numeric part instead of as text, so INV-12 sorts before INV-100.
 * The configured invoice prefix and postfix are removed before the number is read.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuaraLix
{
    public class ReceiptNumberComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // If either value is null, ordinal comparison puts the null first, and two nulls
            // compare equal.
            if (x == null || y == null)
                return string.Compare(x, y, StringComparison.Ordinal);

            int numX = ReplacePrefix(x);
            int numY = ReplacePrefix(y);

            return numX.CompareTo(numY); // Numeric comparison
        }

        public static int ReplacePrefix(string receiptNumber)
        {
            string matchString = receiptNumber;

            if (!string.IsNullOrEmpty(CommonInfo.INVOICE_PREFIX))
            {
                // Replace removes every occurrence of the prefix, not only one at the start.
                matchString = matchString.Replace(CommonInfo.INVOICE_PREFIX, "");
            }

            if (!string.IsNullOrEmpty(CommonInfo.INVOICE_POSTFIX))
            {
                matchString = matchString.Replace(CommonInfo.INVOICE_POSTFIX, "");
            }

            // Removes any leading letters and hyphens that remain. With the prefix INV, INV-12
            // becomes -12 and then 12.
            matchString = Regex.Replace(matchString, @"^([A-Za-z-]+)", "");

            // Now extract the number as int
            int numericPart = 0;
            // Text that is still not a whole number, or is too large for int, parses as 0, so all
            // such receipts compare equal.
            int.TryParse(matchString, out numericPart);

            return numericPart;
        }
    }
}
