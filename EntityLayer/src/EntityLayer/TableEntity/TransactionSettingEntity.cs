using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    /// <summary>
    /// One row per company and transaction type, holding invoice numbering and print labels.
    /// </summary>
    [Table("TransactionSettings")]
    public class TransactionSettingEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public Guid Id { get; set; }

        public string? Template { get; set; }

        public string? InvoicePrefix { get; set; }

        public string? InvoicePostfix { get; set; }

        /// <summary>
        /// The number that invoice numbering starts from.
        /// </summary>
        public int InvoiceCounterStart { get; set; }

        /// <summary>
        /// The digit width used for the counter. Example: padding 4 and counter 7 give "0007"
        /// between the prefix and postfix.
        /// </summary>
        public int InvoiceNumberPadding { get; set; }

        public Guid? ClientId { get; set; }

        public string CompanyId { get; set; }
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// Read together with TransactionType to tell the two payment directions apart.
        /// </summary>
        public bool? IsPaymentIn { get; set; }

        public DiscountTypeEnum? DiscountType { get; set; }


        /// <summary>
        /// Name of the text for product code
        /// </summary>
        public string ProductCode_Text { get; set; }

        /// <summary>
        /// Name of the text for quanity
        /// </summary>
        public string Quantity_Text { get; set; }

        /// <summary>
        /// Name of the text for weight
        /// </summary>
        public string Weight_Text { get; set; }

        /// <summary>
        /// Name of the text for Packing
        /// </summary>
        public string Packing_Text { get; set; }

        /// <summary>
        /// Name of the text for unit price
        /// </summary>
        public string Unit_Price_Text { get; set; }

        /// <summary>
        /// Name of the text for taxable and nontaxable both are same price
        /// </summary>
        public string NonTaxable_Price_Text { get; set; }

        /// <summary>
        /// Name of the text for Taxable and Non Taxable both have different price
        /// </summary>
        public string NonTaxable_Amount_Text { get; set; }

        /// <summary>
        /// Name of the text for Amount / Total Amount
        /// </summary>
        public string Amount_Text { get; set; }
        public string CESS1_Text { get; set; }
        public string CESS2_Text { get; set; }

        public bool ShowVehicleNumber { get; set; }

        public string? HeaderColor { get; set; }

        /// <summary>
        /// Nullable; a null value leaves the template's own font size in place.
        /// </summary>
        public decimal? HeaderFontSize { get; set; }
    }

}
