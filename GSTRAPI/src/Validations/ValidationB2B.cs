
/*
 * Validates grouped B2B invoices against a return period given as month and year. Messages come in
 * a fixed order: duplicate invoice numbers, invalid counterparty GSTINs, invoices dated after the
 * period, then invoices more than 540 days older than the current clock. Each group carries a ctin
 * and a b2b collection of invoices with inum and idt, and an empty list yields no messages.
 */
namespace GSTRAPI.Validations
{
    public class ValidationB2B : IValidationB2B
    {
        public List<string> ValidationRuleForB2B(int month, int year, List<B2BInvoice> lst)
        {
            List<string> errorList = [];







            // All duplicate numbers go into one comma-separated message. GetDuplicateInvoiceNumber
            // returns null for an empty list, which the ?. check treats as no duplicates.
            List<string> duplinv = GetDuplicateInvoiceNumber(lst);
            if (duplinv?.Count > 0)
            {
                errorList.Add("Duplicate invoice number " + string.Join(',', duplinv));
            }


            var invalidGSTs = GetInvalidGST(lst);
            if (invalidGSTs?.Count > 0)
            {
                errorList.Add("Invalid GST Number : " + string.Join(',', invalidGSTs));
            }

            var errorMessages = GetInvalidInvoicesGreaterThanReturnPeriodErrorMesssages(month, year, lst);
            errorList.AddRange(errorMessages);

            errorMessages = GetInvalidInvoicesOlderThan18MonthsErrorMesssages(month, year, lst);
            errorList.AddRange(errorMessages);

            return errorList;
        }

        /// <summary>
        /// Compares the year first, then the month. With a period of month 3, an invoice from month
        /// 4 of the same year gets the month message, and an invoice from any later year gets the
        /// year message whatever its month.
        /// </summary>
        private List<string> GetInvalidInvoicesGreaterThanReturnPeriodErrorMesssages(int month, int year, List<B2BInvoice> lst)
        {
            List<string> invoices = [];
            foreach (var data in lst)
            {
                foreach (var m in data.b2b)
                {
                    if (m.idt.Value.Year > year)
                    {
                        invoices.Add("Invoice year is greater than Return period year " + m.inum + m.idt.ToString());
                    }
                    else if (m.idt.Value.Year == year && m.idt.Value.Month > month)
                    {
                        invoices.Add("Invoice month is greater than Return period month " + m.inum + m.idt.ToString());
                    }
                }
            }
            return invoices;
        }

        private List<string> GetInvalidInvoicesOlderThan18MonthsErrorMesssages(int month, int year, List<B2BInvoice> lst)
        {
            List<string> invoices = [];

            // Age is measured from DateTime.Now rather than from the return period, so the result
            // depends on the day of the call; 540 days is 18 thirty-day months.
            DateTime currentDate = DateTime.Now;
            foreach (var data in lst)
            {
                foreach (var m in data.b2b)
                {
                    TimeSpan? dateDifference = currentDate - m?.idt.Value;
                    if (dateDifference.Value.TotalDays > 540)
                    {
                        invoices.Add("Invoice year is older than 18 months " + m.inum + m.idt.ToString());
                    }
                }
            }
            return invoices;
        }


        /// <summary>
        /// Each group whose ctin fails GSTINValidator adds one entry: the ctin and the group's
        /// first invoice number, separated by two spaces.
        /// </summary>
        private List<string> GetInvalidGST(List<B2BInvoice> lst)
        {
            string invalidGST = null;
            List<string> invalidgstlist = [];
            foreach (var item in lst)
            {
                bool isValid = GSTINValidator.validGSTIN(item.ctin);
                if (!isValid)
                {
                    invalidGST = item.ctin + "  " + item?.b2b.FirstOrDefault().inum;
                    invalidgstlist.Add(invalidGST);
                }
            }
            return invalidgstlist;


        }

        /// <summary>
        /// Groups by inum within each ctin group separately, so the same number under two different
        /// groups is not reported. A number that appears three times in one group is listed once.
        /// </summary>
        private List<string> GetDuplicateInvoiceNumber(List<B2BInvoice> list)
        {
            List<string>? duplicateKeys = null;
            foreach (var item in list)
            {
                var duplicateKeysGroup = item.b2b
                .GroupBy(x => x.inum)
                .ToList();
                duplicateKeys ??= [];
                foreach (var duplicateKey in duplicateKeysGroup)
                {
                    if (duplicateKey.Count() > 1)
                    {
                        duplicateKeys.Add(duplicateKey.Key.ToString());
                    }
                }

            }


            return duplicateKeys;
        }
    }



}
