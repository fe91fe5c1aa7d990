/*
 * Create request for a transaction setting, with the same fields as the stored detail except Id,
 * plus a nullable IsPaymentIn. Numbering, ownership, header styling, caption texts and the
 * vehicle-number flag all travel in this one body.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.SaleSetting
{
    public class TransactionSettingPost
    {
        public string Template { get; set; }
        public string InvoicePrefix { get; set; }
        public string InvoicePostfix { get; set; }
        /// <summary>
        /// Plain ints: an omitted counter start or padding binds as 0.
        /// </summary>
        public int InvoiceCounterStart { get; set; }
        public int InvoiceNumberPadding { get; set; }
        public Guid? ClientId { get; set; }
        public string CompanyId { get; set; }
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Nullable, so null is a third state apart from true and false.
        /// </summary>
        public bool? IsPaymentIn { get; set; }
        public DiscountTypeEnum? DiscountType { get; set; }
        public string HeaderColor { get; set; }
        /// <summary>
        /// Header size and position are nullable, and the colour is a string, so any of the three
        /// may arrive as null.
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
