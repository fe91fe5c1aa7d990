/*
 * Carries one line of a transaction request: product identity and description, quantities,
 * pricing, discount and tax slab, batch and date details, an optional image and ownership ids.
 * Required numbers are plain decimals that bind as 0 when absent; optional ones are nullable.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionBodyPost
    {
        public string TransactionId { get; set; }
        /// <summary>
        /// Nullable, so a line may arrive without a position.
        /// </summary>
        public int? Index { get; set; }
        public decimal Quantity { get; set; }
        public decimal RequestedQuantity { get; set; }
        public decimal Free { get; set; }
        public decimal? Commission { get; set; }
        public decimal Price { get; set; }
        public decimal? AmountWithTax { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Both enums are non-nullable and bind to their zero value when omitted.
        /// </summary>
        public DiscountTypeEnum DiscountType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string ProductId { get; set; }
        public string ProductCode { get; set; }
        public string PartnerId { get; set; }
        public string PartnerName { get; set; }
        public decimal Labour { get; set; }
        public decimal NetRate { get; set; }
        public decimal Weight { get; set; }
        public string ProductName { get; set; }
        public string MFR { get; set; }
        public string BatchNumber { get; set; }
        public string Pack { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string HSNCode { get; set; }
        public string Unit { get; set; }
        public string BrandName { get; set; }
        public string SizeName { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Image bytes travel inside the body; in JSON a byte array is written as a Base64 string.
        /// </summary>
        public Byte[] Image { get; set; }
        public string CompanyId { get; set; }
        public Guid? ClientId { get; set; }
        public bool? IsUpdated { get; set; }
        /// <summary>
        /// Nullable flags: null is a third state besides true and false, so each reader must decide
        /// how to treat it.
        /// </summary>
        public bool? IsTaxIncludedInCostPrice { get; set; }
        public bool? IsTaxIncludedInSellPrice { get; set; }
        public decimal? NonTaxablePrice { get; set; }
    }
}
