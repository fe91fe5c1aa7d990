/*
 * Validates B2CL invoices from offline JSON, where each place-of-supply group holds a pos code and
 * b2cl invoices whose dates are text. The entry method collects messages from four checks in
 * order. Duplicate numbers and unknown pos codes each add one joined message. Each invoice dated
 * past the return period, or more than 540 days before now, adds its own message. Dates are parsed
 * with Constant.DATE_FORMAT under the invariant culture, and a date that fails to parse is handled
 * as DateTime.MinValue.
 */
using System.Globalization;
using CommonLib;

namespace GSTRAPI.Validations
{
    public class ValidationB2CLOfflineJson : IValidationB2CLOfflineJson
    {
        public List<string>? ValidationRuleForB2CL(int month, int year, List<B2CLInvoiceOfflineJson> lst)
        {

            var errorMesssages = new List<string>();

            //Duplicate Invoice Numbers
            var duplicateInvoices = GetDuplicateInvoiceNumber(lst);
            // duplicateInvoices is null when lst is empty, and the null-conditional Count treats
            // that as no duplicates.
            if (duplicateInvoices?.Count > 0)
            {
                errorMesssages.Add("Duplicate invoice number " + string.Join(',', duplicateInvoices));
            }

            //Customer State code cannot be invalid
            var invalidGST = GetInvalidStateCode(lst);
            if (invalidGST?.Count > 0)
            {
                // Each unknown pos contributes the pos, two spaces and the group's first invoice
                // number.
                errorMesssages.Add("Invalid GST Number : " + string.Join(',', invalidGST));
            }

            //Invoice cannot be greater than return period.
            var invalidfinancialYear = GetInvalidInvoicesErrorMesssages(month, year, lst);
            errorMesssages.AddRange(invalidfinancialYear);

            //Invoices cannot be older than 18 months.Invoices which are older than 18 months, must be amended.
            invalidfinancialYear = GetInvalidInvoicesOlderThan18MonthsErrorMesssages(month, year, lst);
            errorMesssages.AddRange(invalidfinancialYear);

            return errorMesssages;
        }

        private List<string>? GetInvalidInvoicesErrorMesssages(int month, int year, List<B2CLInvoiceOfflineJson>? lst)
        {
            var errorMesssages = new List<string>();

            foreach (var item in lst)
            {
                foreach (var invoice in item.b2cl)
                {
                    DateTime idt;
                    // A failed parse leaves idt at DateTime.MinValue (year 1), so that invoice
                    // passes both period tests.
                    DateTime.TryParseExact(invoice.idt, Constant.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out idt);
                    // Example: for return period month 6 of year Y, an invoice in month 7 of Y
                    // hits the month branch, and one in month 1 of Y+1 hits the year branch.
                    if (idt.Year > year)
                    {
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

        private List<string>? GetInvalidInvoicesOlderThan18MonthsErrorMesssages(int month, int year, List<B2CLInvoiceOfflineJson>? lst)
        {
            var errorMesssages = new List<string>();
            // The clock is read once so that every invoice is aged against the same instant.
            var now = DateTime.Now;

            foreach (var item in lst)
            {
                foreach (var invoice in item.b2cl)
                {
                    DateTime idt;
                    // A failed parse gives DateTime.MinValue, whose age far exceeds 540 days, so
                    // that invoice is reported as older than 18 months.
                    DateTime.TryParseExact(invoice.idt, Constant.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out idt);

                    TimeSpan? diff = now - idt;
                    if (diff.Value.TotalDays > 540)
                    {
                        errorMesssages.Add("Invoice year is older than 18 months " + invoice.inum + invoice.idt);
                    }
                }
            }
            return errorMesssages;
        }

        private List<string>? GetInvalidStateCode(List<B2CLInvoiceOfflineJson>? lst)
        {
            string invalidInvoiceNumber = null;
            var list = new List<string>();
            foreach (var item in lst)
            {
                if (!IsValidStateCode(item.pos))
                {
                    // The group must hold at least one invoice, because FirstOrDefault returns
                    // null on an empty b2cl and reading .inum then throws NullReferenceException.
                    invalidInvoiceNumber = item.pos + "  " + item?.b2cl.FirstOrDefault().inum;
                    list.Add(invalidInvoiceNumber);
                }
            }
            return list;
        }

        private bool IsValidStateCode(string? pos)
        {
            // The map is reloaded on every call, and pos must equal one of its values; the keys
            // are never compared.
            var allowedTypes = CommonLib.CommonFunc.GetAllStates();
            if (allowedTypes.Values.Contains(pos))
            {
                return true;
            }
            return false;
        }
        private List<string>? GetDuplicateInvoiceNumber(List<B2CLInvoiceOfflineJson>? list)
        {
            // This stays null if list is empty, so callers must allow a null result.
            List<string>? duplicateInvoice = null;
            foreach (var obj in list)
            {
                // Duplicates are found within one pos group only, so the same number appearing
                // once in each of two groups is not flagged.
                var duplicates = obj.b2cl.GroupBy(x => x.inum);

                duplicateInvoice ??= new List<string>();
                foreach (var dup in duplicates)
                {
                    if (dup.Count() > 1)
                    {
                        // There is no Contains check here, so a number duplicated inside two
                        // separate groups is listed once for each group.
                        duplicateInvoice.Add(dup.Key);
                    }
                }
            }
            return duplicateInvoice;
        }
    }
}
