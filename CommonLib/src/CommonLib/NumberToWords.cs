/*
 * Spells an amount in English words with Indian grouping (Thousand, Lakh, Crore, Arab), ending
 * with " Only.". ConvertAmount splits the value into a whole part and hundredths and passes each
 * to the recursive Convert. Convert handles one range per branch and calls itself on the quotient
 * and the remainder.
 */
using System;

namespace CommonLib
{
    public class NumberToWords
    {
        /// <summary>
        /// Words for 0 to 19, indexed by the number itself. tens is indexed by the tens digit, and
        /// its first two slots are empty because 0 to 19 never reach it.
        /// </summary>
        private static String[] units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static String[] tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        public static string ConvertAmount(double amount)
        {
            try
            {
                // The cast truncates toward zero and the fraction is rounded to hundredths. For
                // example, 1234.5 gives 1234 and 50, producing "One Thousand  Two Hundred And
                // Thirty Four Point Fifty Only." with a double space after Thousand from the two
                // joined spaces.
                Int64 amount_int = (Int64)amount;
                Int64 amount_dec = (Int64)Math.Round((amount - amount_int) * 100);

                // When the rounded fraction is 0, the Point part is left out.
                if (amount_dec == 0)
                {
                    return Convert(amount_int) + " Only.";
                }
                else
                {
                    return Convert(amount_int) + " Point " + Convert(amount_dec) + " Only.";
                }
            }
            catch (Exception)
            {
            }
            // Reached only when conversion throws. A negative amount, for example, makes Convert
            // index units with a negative number, and the caller then gets an empty string instead
            // of an exception.
            return "";
        }

        public static String Convert(Int64 i)
        {
            // Each branch covers one range and recurses on smaller parts, so words run from the
            // largest unit down. Negative input is not handled and throws at this index.
            if (i < 20)
            {
                return units[i];
            }
            if (i < 100)
            {
                return tens[i / 10] + ((i % 10 > 0) ? " " + Convert(i % 10) : "");
            }
            if (i < 1000)
            {
                return units[i / 100] + " Hundred" + ((i % 100 > 0) ? " And " + Convert(i % 100) : "");

            }
            if (i < 100000L)
            {
                // 100000 is one lakh, so this branch stops just below it. For example, 99999 gives
                // "Ninety Nine Thousand  Nine Hundred And Ninety Nine".
                return Convert(i / 1000) + " Thousand " + ((i % 1000 > 0) ? " " + Convert(i % 1000) : "");

            }
            if (i < 10000000L)
            {
                return Convert(i / 100000) + " Lakh " + ((i % 100000 > 0) ? " " + Convert(i % 100000) : "");
            }
            if (i < 1000000000L)
            {
                return Convert(i / 10000000) + " Crore " + ((i % 10000000 > 0) ? " " + Convert(i % 10000000) : "");
            }

            // Everything from 1000000000 upward lands here. The quotient is converted recursively,
            // so for very large values it can itself contain Crore and Lakh.
            return Convert(i / 1000000000) + " Arab " + ((i % 1000000000 > 0) ? " " + Convert(i % 1000000000) : "");
        }
    }

}
