/*
 * Stored transaction setting returned with its Id: invoice numbering parts (prefix, postfix,
 * counter start, padding), company and client ownership, transaction and discount types, header
 * colour, font size and position, caption texts such as Quantity_Text and Amount_Text, and a
 * vehicle-number flag. It has the same fields as the post and update shapes except that it lacks
 * IsPaymentIn.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.SaleSetting
{
    public class TransactionSettingDetail
    {
        public Guid Id { get; set; }
        public string Template { get; set; }
        public string InvoicePrefix { get; set; }
        public string InvoicePostfix { get; set; }
        /// <summary>
        /// Plain ints, so an omitted counter start or padding binds as 0.
        /// </summary>
        public int InvoiceCounterStart { get; set; }
        public int InvoiceNumberPadding { get; set; }
        public Guid? ClientId { get; set; }
        public string CompanyId { get; set; }
        public TransactionType TransactionType { get; set; }
        public DiscountTypeEnum? DiscountType { get; set; }
        public string HeaderColor { get; set; }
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
