/*
 * Plain data holders for statement- and receipt-style output, with no logic of their own, so every
 * total and text is set by the caller. PartnerTransactionDetailModel inherits its store contact
 * fields from StoreBaseModel and carries client details, a list of TransactionItemModel rows and
 * totals. PaymentReceiptModel declares its own copy of the same store fields instead of inheriting
 * them, and carries PaymentItemModel rows. Nothing ties Total, TotalDebit or TotalCredit to the
 * rows.
 */
namespace Aldavel.Model.ViewModelBase;

public class PartnerTransactionDetailModel : StoreBaseModel
{
    public string ClientName { get; set; }
    public string ClientMobile { get; set; }
    public string ClientState { get; set; }
    public string ClientAddress { get; set; }
    public string ReceiptDate { get; set; }
    /// <summary>
    /// May be null until a caller assigns a list.
    /// </summary>
    public List<TransactionItemModel> Transactions { get; set; }
    /// <summary>
    /// Stored as given; nothing here sums Transactions or checks that Total matches TotalDebit and
    /// TotalCredit.
    /// </summary>
    public decimal Total { get; set; }
    public decimal TotalDebit { get; set; }
    public decimal TotalCredit { get; set; }

    /// <summary>
    /// These Text-suffixed strings pair with the like-named per-row fields in TransactionItemModel,
    /// such as WorkOrderNumber, Reference and ShipToName.
    /// </summary>
    public string WorkOrderNumberText { get; set; }
    public string ReferenceText { get; set; }
    public string ShipToNameText { get; set; }
    public string ShipToAddressText { get; set; }
    public string VehicleNumberText { get; set; }
    public string WeightText { get; set; }
    public string GSTText { get; set; }
    public string DescriptionText { get; set; }
    public string QuantityText { get; set; }
    public string NameText { get; set; }
    public string DueText { get; set; }

    /// <summary>
    /// Nullable, so a caller can leave this unset as well as set true or false.
    /// </summary>
    public bool? ShowSNumber { get; set; }

}


public class TransactionItemModel
{
    public string HeadId { get; set; }
    public string SNumber { get; set; }
    public string TransactionDate { get; set; }
    public string Billdate { get; set; }
    public string ReceiptNumber { get; set; }
    public string Description { get; set; }
    public string Voucher { get; set; }
    /// <summary>
    /// Balance, Amount and Payment are held as strings, so any number formatting happens before
    /// assignment, unlike Weight, which stays a nullable decimal.
    /// </summary>
    public string Balance { get; set; }
    public string Amount { get; set; }
    public CommonLib.InvoiceType InvoiceType { get; set; }
    public string Payment { get; set; }
    public string WorkOrderNumber { get; set; }
    public string Reference { get; set; }
    public string ShipToName { get; set; }
    public string ShipToAddress { get; set; }
    public string VehicleNumber { get; set; }
    public decimal? Weight { get; set; }
    public string GST { get; set; }
    public string Name { get; set; }
    public string Quantity { get; set; }

}

public class PaymentReceiptModel
{
    public string ClientName { get; set; }
    public string ClientState { get; set; }
    public string ClientAddress { get; set; }
    public string PaymentDate { get; set; }
    /// <summary>
    /// Decimal amount, kept apart from the string fields, so arithmetic on it needs no parsing.
    /// </summary>
    public decimal Remaining { get; set; }

    public string PaymentReceiptNumber { get; set; }

    // Store properties
    public string StoreName { get; set; }
    public string StoreAddressLine1 { get; set; }
    public string StoreEmail { get; set; }
    public string StoreAddressLine2 { get; set; }
    /// <summary>
    /// May be null until assigned; Total is not derived from these items.
    /// </summary>
    public List<PaymentItemModel> PaymentItem { get; set; }
    public string StoreMobileNumber { get; set; }
    public string StoreWebsite { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Set by the caller; nothing here links it to Total.
    /// </summary>
    public string AmountInWords { get; set; }
    public string Description { get; set; }

    public string SlipType { get; set; }

    public string  ReceivedOrPaidTo { get; set; }
    public string  DescriptionText { get; set; }

}

public class PaymentItemModel
{
    public string Description { get; set; }
    public decimal DepositAmount { get; set; }
    public decimal RemainingAmount { get; set; }
}


/// <summary>
/// Base for PartnerTransactionDetailModel; PaymentReceiptModel repeats these fields instead of
/// deriving from it.
/// </summary>
public class StoreBaseModel
{
    public string StoreName { get; set; }
    public string StoreAddressLine1 { get; set; }
    public string StoreEmail { get; set; }
    public string StoreAddressLine2 { get; set; }
    public string StoreMobileNumber { get; set; }
    public string StoreWebsite { get; set; }
}
