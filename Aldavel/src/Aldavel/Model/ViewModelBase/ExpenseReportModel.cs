/*
 * Header and totals for an expense report: store contact details, a decimal Total with separately
 * supplied AmountInWords text, a description, a report type and the date range as preformatted
 * strings. Nothing here keeps Total and AmountInWords in step.
 */
namespace Aldavel.Model.ViewModelBase
{
    public class ExpenseReportModel
    {
        public string StoreName { get; set; }

        public string StoreAddressLine1 { get; set; }

        public string StoreEmail { get; set; }

        public string StoreAddressLine2 { get; set; }

        public string StoreMobileNumber { get; set; }

        public string StoreWebsite { get; set; }

        public decimal Total { get; set; }

        public string AmountInWords { get; set; }

        public string Description { get; set; }

        public string ReportType { get; set; }

        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }
}
