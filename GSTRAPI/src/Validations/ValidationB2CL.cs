/*
 * Validates B2CL invoices grouped by place of supply, where each group has a pos code and its b2cl
 * invoices with typed, nullable dates. ValidationRuleForB2CL runs four checks in order and returns
 * their messages. Duplicate invoice numbers and unknown state codes each add one joined message.
 * Then each invoice dated after the return period, or more than 540 days before now, adds its own
 * message. A failed rule adds a string rather than stopping the run.
 */
namespace GSTRAPI.Validations
{
    public class ValidationB2CL : IValidationB2CL
    {

        public List<string>? ValidationRuleForB2CL(int month, int year, List<B2CLInvoice> lst)
        {

            var errorMesssages = new List<string>();

            //Duplicate Invoice Numbers
            var duplicateInvoices = GetDuplicateInvoiceNumber(lst);
            if (duplicateInvoices?.Count > 0)
            {
                errorMesssages.Add("Duplicate invoice number " + string.Join(',', duplicateInvoices));
            }


            //Customer State code cannot be invalid
            var invalidGST = GetInvalidStateCode(lst);
            if (invalidGST?.Count > 0)
            {
                // This message is built from pos codes, each followed by two spaces and the
                // group's first invoice number.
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

        private List<string>? GetInvalidInvoicesErrorMesssages(int month, int year, List<B2CLInvoice>? lst)
        {
            var errorMesssages = new List<string>();

            foreach (var item in lst)
            {
                foreach (var invoice in item.b2cl)
                {
                    // idt is a nullable DateTime, and .Value throws InvalidOperationException when
                    // an invoice has no date, so every invoice must carry one. Year is tested
                    // first, so the month comparison only applies inside the return year.
                    if (invoice.idt.Value.Year > year)
                    {
                        errorMesssages.Add("Invoice year is greater than Return period year " + invoice.inum + invoice.idt.ToString());
                    }
                    else if (invoice.idt.Value.Year == year && invoice.idt.Value.Month > month)
                    {
                        errorMesssages.Add("Invoice month is greater than Return period month " + invoice.inum + invoice.idt.ToString());
                    }
                }
            }
            return errorMesssages;
        }

        private List<string>? GetInvalidInvoicesOlderThan18MonthsErrorMesssages(int month, int year, List<B2CLInvoice>? lst)
        {
            var errorMesssages = new List<string>();
            var now = DateTime.Now;

            foreach (var item in lst)
            {
                foreach (var invoice in item.b2cl)
                {
                    // With a missing idt the subtraction gives a null TimeSpan, and diff.Value
                    // then throws InvalidOperationException.
                    TimeSpan? diff = now - invoice?.idt;
                    // 540 days stands for 18 months of 30 days, counted back from the current
                    // clock.
                    if (diff.Value.TotalDays > 540)
                    {
                        errorMesssages.Add("Invoice year is older than 18 months " + invoice.inum + invoice.idt.ToString());
                    }
                }
            }
            return errorMesssages;
        }

        private List<string>? GetInvalidStateCode(List<B2CLInvoice>? lst)
        {
            string invalidInvoiceNumber = null;
            var list = new List<string>();
            foreach (var item in lst)
            {
                if (!IsValidStateCode(item.pos))
                {
                    // FirstOrDefault returns null for a group with no invoices, so each group
                    // needs at least one invoice before .inum is read.
                    invalidInvoiceNumber = item.pos + "  " + item?.b2cl.FirstOrDefault().inum;
                    list.Add(invalidInvoiceNumber);
                }
            }
            return list;
        }

        private bool IsValidStateCode(string? pos)
        {
            // The state map is fetched anew on every call, which means once per group.
            var allowedTypes = CommonLib.CommonFunc.GetAllStates();
            // pos must exactly match one of the map's values; the keys are never compared.
            if (allowedTypes.Values.Contains(pos))
            {
                return true;
            }
            return false;
        }

        private List<string>? GetDuplicateInvoiceNumber(List<B2CLInvoice>? list)
        {
            List<string>? duplicateInvoice = new List<string>();
            // Invoice numbers are grouped across all place-of-supply groups.
            var duplicates = list.SelectMany(obj => obj.b2cl).GroupBy(x => x.inum);

            foreach (var dup in duplicates)
            {
                // Grouping yields each number once, so a number that appears three times is still
                // listed only once.
                if (dup.Count() > 1)
                {
                    duplicateInvoice.Add(dup.Key);
                }
            }
            return duplicateInvoice;
        }
    }
}
