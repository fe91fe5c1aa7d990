/*
 * Head of a transaction summary: a summary type, recipient and entry counts, date, total and
 * taxable values, shipping and reference fields, and IGST, CGST and SGST totals.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionSummaryHead
    {
        public Guid Id { get; set; }
        public TransactionSummaryType TransactionType { get; set; }
        /// <summary>
        /// Counts are held as nullable decimals rather than integers.
        /// </summary>
        public decimal? NoOfRecipients { get; set; }
        public decimal? NoOfEntries { get; set; }
        public DateTime Date { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal? RoundOff { get; set; }
        public decimal? CESS1 { get; set; }
        public decimal? CESS2 { get; set; }
        public string Transporter { get; set; }
        public string ShippedToName { get; set; }
        public string ShippedToAddress { get; set; }
        public string DispatchFrom { get; set; }
        public string ReceiptNumber { get; set; }
        public string Description { get; set; }
        public string VehicleNumber { get; set; }
        public string CompanyId { get; set; }
        public string ReferenceNumber { get; set; }
        public string WorkOrderNumber { get; set; }
        /// <summary>
        /// Nullable totals, so a summary may carry no tax breakdown; nothing here checks them
        /// against TotalValue.
        /// </summary>
        public decimal? TotalIGST { get; set; }
        public decimal? TotalCGST { get; set; }
        public decimal? TotalSGST { get; set; }
    }
}
