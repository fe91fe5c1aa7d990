/*
 * Maps one transaction line in TransactionBody and refers to its transaction through
 * TransactionId. Beside quantity, free, price, discount, labour and rate fields, the line carries
 * its own copy of product details such as name, batch, expiry, HSN code, MRP, tax slab and image,
 * rather than only the ProductId.
 */
using Common;
using CommonLib;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("TransactionBody")]
    public class TransactionBodyEntity : Entity
    {
        /// <summary>
        /// The key is supplied by the application, because the database does not generate it.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        /// <summary>
        /// Index is nullable, so code that orders lines by it must handle lines without one.
        /// </summary>
        public int? Index { get; set; }
        public string TransactionId { get; set; }
        public decimal Quantity { get; set; }
        public decimal RequestedQuantity { get; set; }
        public decimal Free { get; set; }
        public decimal? Commission { get; set; }
        public decimal Price { get; set; }
        public decimal NonTaxablePrice { get; set; }
        public decimal? AmountWithTax { get; set; }

        public decimal Discount { get; set; }
        public DiscountTypeEnum DiscountType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string ProductId { get; set; }
        public string BatchNumberId { get; set; }
        public string ProductCode { get; set; }
        public string PartnerId { get; set; }
        public string PartnerName { get; set; }

        public decimal Labour { get; set; }
        public decimal NetRate { get; set; }
        public decimal Weight { get; set; }
        public string CategoryId { get; set; }
        public string SubCategoryId { get; set; }
        public string ProductName { get; set; }
        public string MFR { get; set; }
        public string BatchNumber { get; set; }
        public string Pack { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string HSNCode { get; set; }
        public string Unit { get; set; }
        public string BrandName { get; set; }
        public string SizeName { get; set; }
        public string? Category { get; set; }
        public byte[]? Image { get; set; }
        /// <summary>
        /// Hides the inherited Entity.CompanyId with a separate property.
        /// </summary>
        public string CompanyId { get; set; }
        public bool? IsAvergateCostCalculated { get; set; }
        public bool? IsTaxIncludedInCostPrice { get; set; }
        public bool? IsTaxIncludedInSellPrice { get; set; }
        /// <summary>
        /// Hides the inherited Entity.IsUpdated, so this property lacks the base's
        /// DefaultValue(true) metadata and is read separately through an Entity reference.
        /// </summary>
        public bool? IsUpdated { get; set; }
    }
}
