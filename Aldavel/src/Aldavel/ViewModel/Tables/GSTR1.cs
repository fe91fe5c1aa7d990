/*
 * Plain data shapes that are serialized to JSON for GST returns. GSTR1 holds the filer's GSTIN,
 * the return period and invoice rows split into two lists. GSTR3B holds period-level totals.
 * InvoiceItem is one invoice's party details, taxable value and tax amounts.
 */
using System.Collections.Generic;

namespace Aldavel.ViewModel.Tables
{
    public class GSTR1
    {
        public string Gstin { get; set; }
        public string ReturnPeriod { get; set; }
        /// <summary>
        /// B2CS holds invoices with no buyer GSTIN and B2BS holds those with one. Both lists start
        /// empty, so a period with no invoices still serializes them as empty arrays.
        /// </summary>
        public List<InvoiceItem> B2CS { get; set; } = new();
        public List<InvoiceItem> B2BS { get; set; } = new();
    }

    public class GSTR3B
    {
        public string Gstin { get; set; }
        public string ReturnPeriod { get; set; }
        public decimal OutwardTaxableSupplies { get; set; }
        public decimal IGST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal TotalTax { get; set; }
    }

    public class InvoiceItem
    {
        public string InvoiceNumber { get; set; }
        public string InvoiceDate { get; set; }
        public string CustomerName { get; set; }
        public string GSTIN { get; set; }
        public string PlaceOfSupply { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal IGST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public decimal TotalValue { get; set; }
    }
}
