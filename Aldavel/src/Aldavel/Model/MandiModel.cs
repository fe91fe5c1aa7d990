/*
 * Plain data record for an invoice-style printout: store and client details, dates held as
 * preformatted text, nullable amounts for totals, payments, commission and balances, and the
 * product lines. Nothing here calculates anything, so the caller must keep the totals and balances
 * consistent with each other.
 */
using System.Collections.Generic;
using Aldavel.Model.ViewModelBase;

namespace Aldavel.Model
{
    public class MandiModel
    {
        public string StoreName { get; set; }

        public string ClientName { get; set; }

        public string ClientAddress { get; set; }

        public string InvoiceDate { get; set; }

        public decimal? GrandTotal { get; set; }

        public decimal? LastPayment { get; set; }

        public string LastPaymentDate { get; set; }

        public decimal? TodayPayment { get; set; }

        public decimal? SumPrice { get; set; }
        public decimal? Commission { get; set; }

        public decimal? PreviousBalance { get; set; }

        public decimal? NetBalance { get; set; }

        public IEnumerable<Product> Products { get; set; }
    }
}
