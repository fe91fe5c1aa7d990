/*
 * Defines shared enumerations for transactions, payments, units, banks, roles, e-way bill fields,
 * GST summary kinds and status filters. Many members carry a System.ComponentModel Description
 * attribute whose text can be read through reflection and may differ from the member name. Several
 * enums give explicit numbers, some starting at 1, so their stored integer values stay fixed
 * whatever the member order, and in those the default value 0 is not a named member.
 */
using System.ComponentModel;
using System.Dynamic;
namespace CommonLib {
    /// <summary>
    /// Implicit numbering gives Client 0, Employee 1 and All 2.
    /// </summary>
    public enum PeopleType { Client, Employee, All }

    /// <summary>
    /// Every member has an explicit value from 0 to 20 and a Description whose text does not always
    /// match the name, e.g. SaleReturn reads Sale Return and EWayBill reads eWayBill, so a lookup
    /// by description needs the exact attribute text.
    /// </summary>
    public enum TransactionType {
        [Description("Purchase")]
        Purchase = 0,
        [Description("Sale")]
        Sale = 1,
        [Description("Payment")]
        Payment = 2,
        [Description("Expense")]
        Expense = 3,
        [Description("Sale Return")]
        SaleReturn = 4,
        [Description("Quotation")]
        Quotation = 5,
        [Description("Purchase Return")]
        PurchaseReturn = 6,
        [Description("Debit Note")]
        DebitNote = 7,
        [Description("Credit Note")]
        CreditNote = 8,
        [Description("Delivery Challan")]
        DeliveryChallan = 9,
        [Description("Purchase Order")]
        PurchaseOrder = 10,
        [Description("Bill of Material")]
        BillOfMaterial = 11,
        [Description("Work Order Entry")]
        WorkOrderEntry = 12,
        [Description("Transactions")]
        Transaction = 13,
        [Description("AdvancePaymentInDiscount")]
        AdvancePaymentInDiscount = 14,
        [Description("AdvancePaymentOutDiscount")]
        AdvancePaymentOutDiscount = 15,
        [Description("eWayBill")]
        EWayBill = 16,
        [Description("PerformaInvoice")]
        PerformaInvoice = 17,
        [Description("Income")]
        Income = 18,
        [Description("Sale Order")]
        SaleOrder = 19,
        [Description("Salary")]
        Salary = 20
    };

    /// <summary>
    /// No explicit values, so Cash is 0, Cheque 1, BankTransfer 2 and UPI 3; inserting a member
    /// before UPI would shift the numbers of the members after it.
    /// </summary>
    public enum PaymentType {
        Cash, Cheque, BankTransfer, UPI
    }

    /// <summary>
    /// Members are numbered implicitly, from Address1 at 0 to Transport at 9.
    /// </summary>
    public enum CategoryList {
        Address1, Clients, Bank, HSN, Transactions, Payments, Purchase, Sales, Stock, Transport
    }

    public enum ProductType { Product, Charge }

    /// <summary>
    /// The first five members share the Description Medical, so here the attribute marks a group
    /// rather than naming each unit; KG through SquareFeet have no Description. Values run 0 to 11
    /// with no gaps.
    /// </summary>
    public enum Unit {
        [Description("Medical")]
        Strip = 0,
        [Description("Medical")]
        ML = 1,
        [Description("Medical")]
        Pcs = 2,
        [Description("Medical")]
        Box = 3,
        [Description("Medical")]
        Unit = 4,
        KG = 5,
        Meter = 6,
        Dozens = 7,
        Gms = 8,
        NA = 9,
        Tonne = 10,
        SquareFeet = 11,
    };

    /// <summary>
    /// None at 0, described as Select Bank, is the value a default-initialised field takes; the
    /// banks themselves are numbered 1 to 33.
    /// </summary>
    public enum IndianBank {

        [Description("Select Bank")]
        None = 0,

        [Description("State Bank of India")]
        StateBankOfIndia = 1,

        [Description("Bank of Baroda")]
        BankOfBaroda = 2,

        [Description("Bank of India")]
        BankOfIndia = 3,

        [Description("Bank of Maharashtra")]
        BankOfMaharashtra = 4,

        [Description("Canara Bank")]
        CanaraBank = 5,

        [Description("Central Bank of India")]
        CentralBankOfIndia = 6,

        [Description("Indian Bank")]
        IndianBank = 7,

        [Description("Indian Overseas Bank")]
        IndianOverseasBank = 8,

        [Description("Punjab & Sind Bank")]
        PunjabSindBank = 9,

        [Description("Punjab National Bank")]
        PunjabNationalBank = 10,

        [Description("UCO Bank")]
        UCOBank = 11,

        [Description("Union Bank of India")]
        UnionBankOfIndia = 12,

        [Description("Axis Bank")]
        AxisBank = 13,

        [Description("Bandhan Bank")]
        BandhanBank = 14,

        [Description("City Union Bank")]
        CityUnionBank = 15,

        [Description("CSB Bank")]
        CSBBank = 16,

        [Description("DCB Bank")]
        DCBank = 17,

        [Description("Dhanlaxmi Bank")]
        DhanlaxmiBank = 18,

        [Description("Federal Bank")]
        FederalBank = 19,

        [Description("HDFC Bank")]
        HDFCBank = 20,

        [Description("ICICI Bank")]
        ICICIBank = 21,

        [Description("IDBI Bank")]
        IDBIBank = 22,

        [Description("IDFC FIRST Bank")]
        IDFCFirstBank = 23,

        [Description("IndusInd Bank")]
        IndusIndBank = 24,

        [Description("Jammu & Kashmir Bank")]
        JKBank = 25,

        [Description("Karnataka Bank")]
        KarnatakaBank = 26,

        [Description("Karur Vysya Bank")]
        KarurVysyaBank = 27,

        [Description("Kotak Mahindra Bank")]
        KotakMahindraBank = 28,

        [Description("Nainital Bank")]
        NainitalBank = 29,

        [Description("RBL Bank")]
        RBLBank = 30,

        [Description("South Indian Bank")]
        SouthIndianBank = 31,

        [Description("Tamilnad Mercantile Bank")]
        TamilnadMercantileBank = 32,

        [Description("Yes Bank")]
        YesBank = 33,

    }

    /// <summary>
    /// Numbering starts at 1, so Admin is 2 and Manager 3, and the default value 0 matches no role.
    /// </summary>
    public enum RoleEnum { User = 1, Admin, Manager }

    /// <summary>
    /// Trial is pinned to 0 and the rest follow, giving License 1, Premium 2 and Standarad 3.
    /// </summary>
    public enum SoftwareType { Trial = 0, License, Premium, Standarad }

    public enum PriceCategoryEnum { PriceA, PriceB, PriceC }

    /// <summary>
    /// Values run from 1 to 8; Others is the only member without a Description, and the default 0
    /// is not a member.
    /// </summary>
    public enum SubSupplyType {
        [Description("Supply")]
        Supply = 1, [Description("Export")]
        Export = 2, [Description("Job Work")]
        Job_Work = 3, [Description("SKD/CKD/Lots")]
        SKD_CKD_Lots = 4, [Description("For own Use")]
        For_own_Use = 5, [Description("Exhibition or fairs")]
        Exhibition_or_fairs = 6, [Description("Line Sales")]
        Line_Sales = 7,
        Others = 8 
    }

    /// <summary>
    /// The description of CombinationOf2and3 refers to the values 2 and 3 in this enum,
    /// BillToShipTo and BillFromDispatchFrom, so its meaning depends on those two keeping those
    /// numbers.
    /// </summary>
    public enum TransactionTypeEWayBill {
        [Description("Regular")]
        Regular = 1,
        [Description("Bill To - Ship To")]
        BillToShipTo = 2,
        [Description("Bill From - Dispatch From")]
        BillFromDispatchFrom = 3,
        [Description("Combination of 2 and 3")]
        CombinationOf2and3 = 4
    }

    /// <summary>
    /// Implicit numbering gives Credit 0, Cash 1 and All 2.
    /// </summary>
    public enum InvoiceType {
        [Description("Credit")]
        Credit,
        [Description("Cash")]
        Cash,
        [Description("All")]
        All
    }

    /// <summary>
    /// Road carries the Description Regular rather than Road, so for this one value the attribute
    /// text differs from the member name; values run from 1 to 5.
    /// </summary>
    public enum TransMode {
        [Description("Regular")]
        Road = 1,
        [Description("Rail")]
        Rail = 2,
        [Description("Air")]
        Air = 3,
        [Description("Ship")]
        Ship = 4,
        [Description("inTransit")]
        inTransit = 5
    }

    public enum TaxInfo { WithTax, WithoutTax }

    public enum UnitPriceType {
        [Description("NetRate")]
        NetRate,
        [Description("Rate")]
        Rate
    }

    /// <summary>
    /// Receive is 1 and Pay is 2, each with a sentence-style Description; 0 names neither.
    /// </summary>
    public enum ReceivePayType { [Description("You will Receive")] Receive = 1, [Description("You will Pay")] Pay = 2 }

    public enum ScreenTypes {
        [Description("Common")]
        Common = 1,
        [Description("Imperial")]
        Imperial = 2
    }

    /// <summary>
    /// Explicit values from 0 to 11 and no Description attributes, so the member names are the only
    /// text these values carry.
    /// </summary>
    public enum TransactionSummaryType {
        B2B = 0,
        B2C = 1,
        HSNB2B = 2,
        HSNB2C = 3,
        B2CL = 4,
        B2CS = 5,
        CDNR = 6,
        CDNUR = 7,
        EXP = 8,
        SEZWP = 9,
        SEZWOP = 10,
        DeemedExport = 11
    }

    public enum Position { Left, Center, Right }

    /// <summary>
    /// Select_Status, described as Select Status, is 0 and so the default; Custom is the only
    /// member without a Description.
    /// </summary>
    public enum TransactionStatus {
        [Description("Select Status")]
        Select_Status,
        [Description("All")]
        All,
        [Description("Paid")]
        Paid,
        [Description("Unpaid")]
        Unpaid,
        [Description("Partial Paid")]
        Partial_Paid,
        Custom
    }

    /// <summary>
    /// Birthday is 1 and Anniversary is 2, so 0 is unnamed.
    /// </summary>
    public enum MessageType { Birthday = 1, Anniversary = 2 }

    /// <summary>
    /// HSNWise is 0 and so the default, while None is 2 rather than 0.
    /// </summary>
    public enum TaxTypeEnum {
        [Description("HSNWise")]
        HSNWise = 0,
        [Description("GSTSlabWise")]
        GSTSlabWise = 1,
        [Description("None")]
        None = 2
    }

    /// <summary>
    /// Current is 0, Fixed 1 and LongTerm 2, each described by its own name.
    /// </summary>
    public enum SubCategry {
        [Description("Current")]
        Current = 0,
        [Description("Fixed")]
        Fixed = 1,
        [Description("LongTerm")]
        LongTerm = 2
    }
}
