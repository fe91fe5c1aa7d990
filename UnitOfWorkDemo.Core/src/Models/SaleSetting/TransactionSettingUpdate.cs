/*
 * Update request for a transaction setting: the Id chooses the record and every other field
 * repeats the create shape, IsPaymentIn included. Numbering, header styling and caption texts are
 * sent whole in one body.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.SaleSetting
{
    public class TransactionSettingUpdate
    {
        /// <summary>
        /// A non-nullable Guid, so a body without Id binds as Guid.Empty.
        /// </summary>
        public Guid Id { get; set; }
        public string Template { get; set; }
        public string InvoicePrefix { get; set; }
        public string InvoicePostfix { get; set; }
        public int InvoiceCounterStart { get; set; }
        public int InvoiceNumberPadding { get; set; }
        public Guid? ClientId { get; set; }
        public string CompanyId { get; set; }
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Nullable flag; null is distinct from false.
        /// </summary>
        public bool? IsPaymentIn { get; set; }
        public DiscountTypeEnum? DiscountType { get; set; }
        public string HeaderColor { get; set; }
        /// <summary>
        /// Nullable styling: size and position may be null, and the colour string may be null as
        /// well.
        /// </summary>
        public decimal? HeaderFontSize { get; set; }
        public Position? HeaderPosition { get; set; }
        public string ProductCode_Text { get; set; }
        public string Quantity_Text { get; set; }
        public string Weight_Text { get; set; }
        public string Packing_Text { get; set; }
        public string Unit_Price_Text { get; set; }
        public string NonTaxable_Price_Text { get; set; }
        public string NonTaxable_Amount_Text { get; set; }
        public string Amount_Text { get; set; }
        public string CESS1_Text { get; set; }
        public string CESS2_Text { get; set; }
        public bool ShowVehicleNumber { get; set; }
    }
}
