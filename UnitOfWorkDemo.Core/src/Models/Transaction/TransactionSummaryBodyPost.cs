/*
 * One line of a transaction summary: invoice identity, party, HSN and unit, values and the IGST,
 * CGST and SGST amounts, plus a tax slab.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionSummaryBodyPost
    {
        /// <summary>
        /// Id is a non-nullable Guid, so an omitted value binds as Guid.Empty; TransactionId below
        /// may be null.
        /// </summary>
        public Guid Id { get; set; }
        public int? Index { get; set; }
        public Guid? TransactionId { get; set; }
        public decimal Quantity { get; set; }
        public string GSTIN { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public decimal TotalValue { get; set; }
        public string PlaceOfSupply { get; set; }
        /// <summary>
        /// ReverseCharge and InvoiceType are free text here, not the InvoiceType enum used on
        /// TransactionHead.
        /// </summary>
        public string ReverseCharge { get; set; }
        public string InvoiceType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public decimal? TaxableValue { get; set; }
        public string PartyId { get; set; }
        public string PartyName { get; set; }
        public string HSN { get; set; }
        public string Unit { get; set; }
        public decimal? IGST { get; set; }
        public decimal? CGST { get; set; }
        public decimal? SGST { get; set; }
    }
}
