/*
 * Defines the data handed to invoice templates. InvoiceModel carries one document's store, client,
 * bank, totals, e-way bill, label and layout values, and Product carries one line of its Products
 * list. Nearly every value is a preformatted string, so whoever fills them must do the number and
 * date formatting. Only a few decimal, bool and byte[] members keep raw values, and HSNCodes holds
 * per-HSN tax rows.
 */
using CommonLib;
using System.Collections.Generic;

namespace Aldavel.Model.ViewModelBase
{
    public class InvoiceModel
    {
        /// <summary>
        /// The date is split into one string per digit: two for the day, two for the month and four
        /// for the year. Each starts as an empty string rather than null.
        /// </summary>
        public string DayFirstDigit { get; set; } = "";
        public string DaySecondDigit { get; set; } = "";
        public string MonthFirstDigit { get; set; } = "";
        public string MonthSecondDigit { get; set; } = "";
        public string YearFirstDigit { get; set; } = "";
        public string YearSecondDigit { get; set; } = "";
        public string YearThirdDigit { get; set; } = "";
        public string YearFourthDigit { get; set; } = "";

        /// <summary>
        /// Starts as null, so it has a third state besides true and false.
        /// </summary>
        public bool? BankDetails { get; set; } = null;
        public string ProductNameHeader { get; set; }
        public string ClientName { get; set; }
        public string ClientState { get; set; }
        public string ClientStateCode { get; set; }
        public string ClientGST { get; set; }
        public string ClientAdhaarNumber { get; set; }
        public string ClientAddress { get; set; }
        public string ClientMobile { get; set; }
        public string ClientPincode { get; set; }
        public string ClientLicenseNumber { get; set; }
        public string PanCardNumber { get; set; }
        public string BankName { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankIFSCCode { get; set; }
        public string BankBranch { get; set; }
        public string AccountHolderName { get; set; }
        public string InvoiceDate { get; set; }
        public string ReceiptDate { get; set; }
        public string DueDate { get; set; }
        public string InvoiceNumber { get; set; }
        public string ReceiptNumber { get; set; }
        public string StoreName { get; set; }
        public string StoreAddressLine1 { get; set; }
        public string StoreEmail { get; set; }
        public string StoreAddressLine2 { get; set; }
        /// <summary>
        /// Line items of this invoice; not initialised, so the list stays null until it is
        /// assigned.
        /// </summary>
        public List<Product> Products { get; set; }
        public string StoreMobileNumber { get; set; }
        public string StoreWebsite { get; set; }
        public string StoreGST { get; set; }
        public string StoreState { get; set; }
        public string StoreLicenseNumber { get; set; }
        public string StoreStateCode { get; set; }
        public string StoreCity { get; set; }
        /// <summary>
        /// Totals from here on are display text, while FinalBalance, FinalBalanceAfterDeposit and
        /// PreviousBalance are nullable decimals that stay null when unset.
        /// </summary>
        public string Total { get; set; }
        public string TotalQuantity { get; set; }
           
        public string TotalDiscount { get; set; }
        public string TotalDiscountInPercentage { get; set; }
        public string GST { get; set; }
        public string IGST { get; set; }
        public string CGST { get; set; }
        public string SGST { get; set; }

        public string CESS { get; set; }

        public string GrandTotal { get; set; }
        public string GrossSale { get; set; }
        public string NonTaxableAmountTotal { get; set; }
        public string Deposited { get; set; }
        public string Balance { get; set; }
        public decimal? FinalBalance { get; set; }
        public string CurrentBalance { get; set; }
        public decimal? FinalBalanceAfterDeposit { get; set; }

        //EwayBill related properties
        public string EWayBillNumber { get; set; }
        public string EWayBillDate { get; set; }
        public string ValidUpto { get; set; }
        public string ValidFrom { get; set; }
        public string PartB { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentDate { get; set; }
        /// <summary>
        /// A plain string, separate from the TransactionType enum that CommonCalucation works with.
        /// </summary>
        public string TransactionType { get; set; }
        public string ReasonForTransportation { get; set; }
        public string VehicleNumber { get; set; }
        //EwayBill related properties

        public string AmountInWords { get; set; }

        public string AmountInWordsCurrentBalance { get; set; }

        public string ValueOfGoods { get; set; }

        /// <summary>
        /// A single string for the whole invoice, apart from Product.HSNCode on each line and the
        /// HSNCodes list.
        /// </summary>
        public string HSNCode { get; set; }

        public string Mode { get; set; }

        public string Distance { get; set; }

        public string TransactionTypeForEWayBill { get; set; }

        public string PlaceOfDispatch { get; set; }

        public string QRCodeImagePath { get; set; }

        public string QRCodeUPIPayment { get; set; }

        public string Description { get; set; }

        public string MFRName { get; set; }

        public InvoiceType InvoiceType { get; set; }

        public string SlipType { get; set; }

        public string BillWithGST { get; set; }

        public string PageWidth { get; set; }

        public string PageHeight { get; set; }

        /// <summary>
        /// CESS1, CESS2 and Insurance are non-nullable decimals that default to 0; the matching
        /// CESS1_Text, CESS2_Text and Insurance_Text members are separate strings.
        /// </summary>
        public decimal CESS1 { get; set; }

        public string WorkOrderNumber { get; set; }

        public decimal CESS2 { get; set; }

        public decimal Insurance { get; set; }

        /// <summary>
        /// The backing field adds no logic in get or set, so RoundOff behaves like an auto-property
        /// that starts as null.
        /// </summary>
        private string _roundOff = null;
        public string RoundOff
        {
            get { return _roundOff; }
            set { _roundOff = value; }
        }

        public string PlaceOfSupply { get; set; }

        public string OrderDate { get; set; }

        public string DateAndTimeOfSupply { get; set; }

        public string Transporter { get; set; }

        public string TransporterId { get; set; }

        public string ShippedToAddress { get; set; }

        public string ShippedToName { get; set; }

        public string ShippedToGSTIN { get; set; }

        public string ShippedToState { get; set; }

        public string DispatchFrom { get; set; }

        /// <summary>
        /// Nullable, while ShowPreviousBalance is a separate bool that defaults to false, so
        /// setting one does not set the other.
        /// </summary>
        public decimal? PreviousBalance { get; set; }

        public bool ShowPreviousBalance { get; set; }

        public string SizeName { get; set; }

        public string BrandName { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// Per-HSN tax rows built from HSNCode; like Products, the list starts as null.
        /// </summary>
        public List<HSNCode> HSNCodes { get; set; }

        public string Unit { get; set; }
        
        /// <summary>
        /// Logo images are held as raw bytes, unlike the QR code members, which are strings.
        /// </summary>
        public byte[] StoreLogo { get; set; }

        public byte[] StampLogo { get; set; }

        public string TermsAndConditions { get; set; }

        public string ReferenceNumber { get; set; }

        public string ProductName { get; set; }

        public string UnitOfManufacture { get; set; }

        public string FromToText { get; set; }

        public string PurchaseInvoiceNumber { get; set; }

        public string QRCodeGoogleReviewImagePath { get; set; }

        public string QRCodeMenuImagePath { get; set; }

        public string CESS1_Text { get; set; }
        public string AdCess_Text { get; set; }
        public string CESS2_Text { get; set; }
        public string Insurance_Text { get; set; }

        public string ReferenceNumberText { get; set; }

        public string WorkOrderNumberText { get; set; }

        public string VehicleNumberNumber { get; set; }

        public string TransporterText { get; set; }

        public string DispatchFromText { get; set; }

        public string ShowVehicleNumber { get; set; }

        public string ProductCode_Text { get; set; }
        public string Quantity_Text { get; set; }
        public string Weight_Text { get; set; }
        public string Packing_Text { get; set; }

        public string Unit_Price_Text { get; set; }
        public string NonTaxable_Price_Text { get; set; }
        public string NonTaxable_Amount_Text { get; set; }

        public string Amount_Text { get; set; }

        public string ShipToNameText { get; set; }
        public string ShipToAddressText { get; set; }

        public bool BottomAD { get; set; }

        public string HorizontalLine { get; set; }

        public string WaterMarkText { get; set; }

        public string WaterMarkColor { get; set; }

        public string ShowCancel { get; set; }

        public string CopyText { get; set; }

        public string HeadLine1 { get; set; }
        public string HeadLine2 { get; set; }

        public string FooterLine { get; set; }
        public string FooterLine2 { get; set; }

        public string ServicesTotal { get; set; }
        public string GSTOnServices { get; set; }
        public string ProductsTotal { get; set; }
        public string GSTOnProducts { get; set; }

        /// <summary>
        /// Static, so every InvoiceModel shares one value instead of holding its own. It is
        /// separate from the per-invoice Products list, typed as object, and its setter can be
        /// reached only inside this assembly.
        /// </summary>
        public static IEnumerable<object> Product { get; internal set; }

        public bool HeaderRight { get; set; }

        public bool HeaderCenter { get; set; }

        /// <summary>
        /// Spelled in lower camel case, unlike the other members, so anything that reads it by name
        /// must match that casing.
        /// </summary>
        public string templateName { get; set; }

        public string HeaderColor { get; set; }
        /// <summary>
        /// Nullable, so no size given is null rather than 0; HeaderColor beside it is plain text.
        /// </summary>
        public decimal? HeaderFontSize { get; set; }
        /// <summary>
        /// Without assignment, TaxType holds the enum's zero value and both wise flags are false.
        /// </summary>
        public TaxTypeEnum TaxType { get; set; }
        public bool HSNWise { get; set; }
        public bool GSTTaxSlabWise { get; set; }
    }


    /// <summary>
    /// One invoice line. Quantity, prices, discounts and dates are text, while Commission and
    /// Amount5, Amount12 and Amount18 are nullable decimals.
    /// </summary>
    public class Product
    {

        public string Quantity { get; set; }
        public string GST { get; set; }
        public string SNumber { get; set; }
        public string ProductNameHeader { get; set; }
        public string Name { get; set; }
        public string Packing { get; set; }
        public string BatchNumber { get; set; }
        public string ExpiryDate { get; set; }
        public string MFGDate { get; set; }

        /// <summary>
        /// UnitPrice, Price and the two UnitPricePlusNonTaxablePrice members are independent
        /// strings. Nothing here keeps them consistent, so whoever fills a Product must set each
        /// one.
        /// </summary>
        public string UnitPrice { get; set; }
        public string Price { get; set; }
        public string UnitPricePlusNonTaxablePrice { get; set; }
        public string UnitPricePlusNonTaxablePriceTotal { get; set; }
        public string NonTaxablePrice { get; set; }
        public string NonTaxableAmount { get; set; }
        public string MRP { get; set; }
        /// <summary>
        /// Discount and DiscountAmount are stored separately as text; neither is derived from the
        /// other here.
        /// </summary>
        public string Discount { get; set; }
        public string DiscountAmount { get; set; }
        public decimal? Commission { get; set; }

        public string GSTTaxSlab { get; set; }

        public string HSNCode { get; set; }

        public string Unit { get; set; }

        public string AdCESS { get; set; }

        public string Insurance { get; set; }

        /// <summary>
        /// Set per line and false by default.
        /// </summary>
        public bool ShowGST { get; set; }

        public string MFRName { get; set; }
        /// <summary>
        /// Null here means not set, which differs from a zero amount.
        /// </summary>
        public decimal? Amount5 { get; set; }
        public decimal? Amount12 { get; set; }
        public decimal? Amount18 { get; set; }
        public string SizeName { get; set; }

        public string BrandName { get; set; }
        public string Image { get; set; }

        public string Category { get; set; }

        public string Weight { get; set; }

        public string ProductCode { get; set; }
    }
}
