/*
 * Checks a B2B offline-JSON return, which is a list of customer entries each holding a ctin and
 * its inv invoices, and gathers error strings instead of throwing. ValidationRuleForB2BOfflineJson
 * runs the checks in a fixed order. Duplicate invoice numbers and invalid customer GSTINs each add
 * one joined message, then the period and age checks add one message per invoice. Invoice dates
 * arrive as text and are parsed with Constant.DATE_FORMAT under the invariant culture. An empty
 * result means no check fired.
 */
using System.Globalization;
using CommonLib;

namespace GSTRAPI.Validations
{
    public class ValidationB2BOfflineJson : IValidationB2BOfflineJson
    {
        public List<string>? ValidationRuleForB2BOfflineJson(int month, int year, List<B2BInvoiceOfflineJson> lst)
        {
            var errorMesssages = new List<string>();


            //Duplicate Invoice Numbers
            var duplicateInvoices = GetDuplicateInvoiceNumber(lst);
            // duplicateInvoices stays null when lst is empty, and the null-conditional Count then
            // keeps a message from being added.
            if (duplicateInvoices?.Count > 0)
            {
                errorMesssages.Add("Duplicate invoice number " + string.Join(',', duplicateInvoices));
            }


            //Customer gstIN cannot be invalid
            var invalidGST = GetInvalidGST(lst);
            // Each bad entry becomes the ctin, two spaces and its first invoice number, and the
            // entries are joined by commas into one message.
            if (invalidGST?.Count > 0)
            {
                errorMesssages.Add("Invalid GST Number : " + string.Join(',', invalidGST));
            }



            //Invoice cannot be greater than return period.
            var invalidfinancialYear = GetInvalidInvoicesGreaterThanReturnPeriodErrorMesssages(month, year, lst);
            errorMesssages.AddRange(invalidfinancialYear);

            //Invoices cannot be older than 18 months.Invoices which are older than 18 months, must be amended.
            invalidfinancialYear = GetInvalidInvoicesOlderThan18MonthsErrorMesssages(month, year, lst);
            errorMesssages.AddRange(invalidfinancialYear);

            //round off
            var roundOffTotalErrors = ValidateRoundOff(lst);
            errorMesssages.AddRange(roundOffTotalErrors);

            return errorMesssages;
        }

        private List<string>? ValidateRoundOff(List<B2BInvoiceOfflineJson>? lst)
        {
            var errorMesssages = new List<string>();
            var invoiceTotal = 0.0M;
            foreach (var invoice in lst)
            {

                foreach (var item in invoice.inv)
                {
                    invoiceTotal = 0.0M;
                    foreach (var itm in item.itms)
                    {
                        ItemDetail itm_det = itm.itm_det;
                        decimal taxableAmount = itm_det.txval;
                        decimal cgstAmount = itm_det.camt ?? 0;
                        decimal sgstAmount = itm_det.samt ?? 0;
                        decimal igstAmount = itm_det.iamt ?? 0;
                        decimal cess = itm_det.csamt;
                        invoiceTotal += taxableAmount + cgstAmount + sgstAmount + igstAmount + cess;
                    }
                }
            }

            return errorMesssages;

        }
        private List<string>? GetInvalidInvoicesGreaterThanReturnPeriodErrorMesssages(int month, int year, List<B2BInvoiceOfflineJson> lst)
        {
            var errorMesssages = new List<string>();
            foreach (var inv in lst)
            {
                foreach (var invoice in inv.inv)
                {
                    DateTime idt;
                    // If parsing fails, idt stays DateTime.MinValue (year 1), so such an invoice
                    // never trips either branch here.
                    DateTime.TryParseExact(invoice.idt, Constant.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out idt);
                    // Example: with return period month 3 of year Y, an invoice in month 4 of Y
                    // gets the month message and any invoice in Y+1 gets the year message. Year is
                    // tested first, so the month test only applies within the same year.
                    if (idt.Year > year)
                    {
                        // inum and idt are appended with no separator between them.
                        errorMesssages.Add("Invoice year is greater than Return period year " + invoice.inum + invoice.idt);
                    }
                    else if (idt.Year == year && idt.Month > month)
                    {
                        errorMesssages.Add("Invoice month is greater than Return period month " + invoice.inum + invoice.idt);
                    }

                }
            }
            return errorMesssages;
        }

        private List<string>? GetInvalidInvoicesOlderThan18MonthsErrorMesssages(int month, int year, List<B2BInvoiceOfflineJson> lst)
        {
            var errorMesssages = new List<string>();
            // Age is measured against the current clock, read once so that every invoice is
            // compared with the same instant.
            var now = DateTime.Now;

            foreach (var inv in lst)
            {
                foreach (var invoice in inv.inv)
                {
                    DateTime idt;
                    // An unparseable date leaves idt at DateTime.MinValue, which makes the age
                    // enormous, so that invoice is reported as older than 18 months.
                    DateTime.TryParseExact(invoice.idt, Constant.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out idt);

                    TimeSpan? diff = now - idt;
                    // 540 days is 18 months of 30 days. TotalDays keeps fractions, so an invoice
                    // 540 days and one hour old is already flagged.
                    if (diff.Value.TotalDays > 540)
                    {
                        errorMesssages.Add("Invoice year is older than 18 months " + invoice.inum + invoice.idt);
                    }
                }
            }
            return errorMesssages;

        }

        private List<string>? GetInvalidGST(List<B2BInvoiceOfflineJson>? lst)
        {
            string invalidInvoiceNumber = null;
            var list = new List<string>();
            foreach (var item in lst)
            {
                // Only ctin is checked, once per customer entry, by GSTINValidator.validGSTIN.
                if (!GSTINValidator.validGSTIN(item.ctin))
                {
                    // The entry needs at least one invoice in inv, because FirstOrDefault on an
                    // empty list gives null and reading inum then throws.
                    invalidInvoiceNumber = item.ctin + "  " + item?.inv.FirstOrDefault().inum;
                    list.Add(invalidInvoiceNumber);
                }
            }
            return list;
        }

        private List<string>? GetDuplicateInvoiceNumber(List<B2BInvoiceOfflineJson>? list)
        {
            List<string>? duplicateInvoice = null;
            foreach (var obj in list)
            {
                // Grouping is done per customer entry, so the same number under two different
                // ctins is not treated as a duplicate.
                var duplicates = obj.inv.GroupBy(x => x.inum);

                duplicateInvoice ??= new List<string>();
                foreach (var dup in duplicates)
                {
                    if (dup.Count() > 1)
                    {
                        // Contains stops a number that repeats under several customers from being
                        // listed more than once.
                        if (!duplicateInvoice.Contains(dup.Key))
                        {
                            duplicateInvoice.Add(dup.Key.ToString());
                        }
                    }
                }

            }
            return duplicateInvoice;
        }
    }
}
