/*
 * Defines the shared head of a transaction: type and status, party and shipping details, dates,
 * totals and GST split, invoice and receipt numbers, payment, discount, e-way bill and insurance
 * fields, plus manufacturing fields. The post and update request types derive from it without
 * adding members, so any change here reshapes both. Non-nullable fields such as Date and
 * TotalPrice bind to their type defaults when a request leaves them out.
 */
using CommonLib;
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionHead
    {
        public TransactionType TransactionType { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// DefaultValue only records Select_Status as metadata for serializers and tools; it does
        /// not assign it, so an unset status holds the enum's zero value.
        /// </summary>
        [DefaultValue(TransactionStatus.Select_Status)]
        public TransactionStatus TransactionStatus { get; set; }
        public string PartnerId { get; set; }
        public string PartyName { get; set; }
        public string PartyAddress { get; set; }
        /// <summary>
        /// DateTime is not nullable: an omitted Date binds to DateTime.MinValue, as does
        /// InvoiceDate.
        /// </summary>
        public DateTime Date { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal? RoundOff { get; set; }
        public decimal? ReceivedAmount { get; set; }
        public string PaymentTransactionId { get; set; }
        public decimal? CESS1 { get; set; }
        public decimal? CESS2 { get; set; }
        public string Transporter { get; set; }
        public string TransporterId { get; set; }
        public string PlaceOfSupply { get; set; }
        public string ShippedToName { get; set; }
        public string ShippedToAddress { get; set; }
        public string DispatchFrom { get; set; }
        public DateTime? DateAndTimeOfSupply { get; set; }
        public DateTime? OrderDate { get; set; }
        public string NameOfReceiver { get; set; }
        /// <summary>
        /// Separate tax amounts for the whole head; nothing in this type ties them to each other or
        /// to TotalPrice.
        /// </summary>
        public decimal GST { get; set; }
        public decimal IGST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public DateTime InvoiceDate { get; set; }
        /// <summary>
        /// As with the status, Credit here is metadata, not an assigned initial value.
        /// </summary>
        [DefaultValue(InvoiceType.Credit)]
        public InvoiceType InvoiceType { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Obsolete makes each use of this property a compiler warning; the property still exists,
        /// so serializers still write and bind it.
        /// </summary>
        [Obsolete("Not used, Now GSTTaxslab moved to TransactionBody")]
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string ReceiptNumber { get; set; }
        public string ReferenceReceiptNumber { get; set; }
        public string Description { get; set; }
        public bool MarkForGST { get; set; }
        /// <summary>
        /// A plain enum, so a head with no reference still carries the zero value.
        /// </summary>
        public TransactionType ReferenceTransactionType { get; set; }
        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// DiscountOnTotal is a required decimal while DiscountType is nullable, so a discount
        /// amount can arrive with no type.
        /// </summary>
        public decimal DiscountOnTotal { get; set; }
        public DiscountTypeEnum? DiscountType { get; set; }
        public string EWayBillNumber { get; set; }
        public DateTime? EwayBillDate { get; set; }
        public DateTime? CancelEwayBillDate { get; set; }
        public decimal? Distance { get; set; }
        public DateTime? ValidUpto { get; set; }
        public string VehicleNumber { get; set; }
        public bool? IsCancelledEWayBill { get; set; }
        public PriceCategoryEnum PriceCategory { get; set; }
        public decimal? InsurancePercent { get; set; }
        public decimal? InsuranceAmount { get; set; }
        public string PaidTo { get; set; }
        public string PaidBy { get; set; }
        public AccountType AccountType { get; set; }
        public string CompanyId { get; set; }
        //Use for Sale Bill Purpose
        public string GSTNumber { get; set; }
        //Use for Sale Bill Purpose
        public string AdhaarNumber { get; set; }
        //Use for Sale Bill Purpose
        public string PhoneNumber { get; set; }
        public string StateCode { get; set; }
        public string RowIdUserWise { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal? UnitofManufacture { get; set; }
        public string ProductName { get; set; }//use for None, Manufacturing Purpose
        public string ProductId { get; set; }//use for None, Manufacturing Purpose
        public bool? IsWorkOrderCompleted { get; set; }//use for None, Manufacturing Purpose
        public bool? IsBillOfMaterrialIssued { get; set; }
        /// <summary>
        /// Nullable Guid here, whereas the user models hold ClientId as a non-nullable Guid.
        /// </summary>
        public Guid? ClientId { get; set; }
        public string ShippedToId { get; set; }
        public string DispatcherId { get; set; }
        public bool? IsCancelledInvoice { get; set; }
        public bool? UseWeightForMultiplication { get; set; }
        public string WorkOrderNumber { get; set; }

    }
}
