/*
 * Declares small option enumerations shared by the library. Several attach Description attributes
 * whose text, not the member name, carries the displayed or numeric label, and the integer values
 * matter wherever a member is stored as a number.
 */
namespace CommonLib
{
    public enum CurrencyType
    {
        Rupees,
        Dollar,
        Euro,
        Yuan,
        None
    }

    public enum DiscountTypeEnum
    {
        Percentage,
        Amount
    }

    /// <summary>
    /// Members take implicit values 0 to 8 in declaration order (Tax28 is 0, Tax40 is 8), so
    /// inserting a member anywhere but the end renumbers the ones after it. Tax0 and NoTax share
    /// the description "0", so a lookup from that text cannot tell them apart.
    /// </summary>
    public enum GSTTaxSlabEnum
    {
        [System.ComponentModel.Description("28")]
        Tax28,
        [System.ComponentModel.Description("18")]
        Tax18,
        [System.ComponentModel.Description("12")]
        Tax12,
        [System.ComponentModel.Description("5")]
        Tax5,
        [System.ComponentModel.Description("0")]
        Tax0,
        [System.ComponentModel.Description("1")]
        Tax1,
        [System.ComponentModel.Description("0")]
        NoTax,
        [System.ComponentModel.Description("3")]
        Tax3,

        [System.ComponentModel.Description("40")]
        Tax40
    }

    /// <summary>
    /// Only Pcs carries a Description; SquareFeet has none.
    /// </summary>
    public enum AlternateUnitList
    {
        [System.ComponentModel.Description("Pcs")]
        Pcs = 0,
        SquareFeet = 1
    }

    public enum AlternateUnitCheck
    {
        OneEqualUnits = 0,
        XEqualUnit = 1,
    }

    public enum CraditOrCashEnum
    {
        [System.ComponentModel.Description("Cash")]
        Cash = 0,
        [System.ComponentModel.Description("Cradit")]
        Cradit = 1,
    }

    /// <summary>
    /// Numbering starts at 1, so default(AccountType), which is 0, matches no named member.
    /// </summary>
    public enum AccountType
    {
        GST = 1,
        NonGST = 2,
        Both = 3,
    }

    public enum BalanceSheetAccountType
    {
        [System.ComponentModel.Description("Asset")]
        Asset = 0,
        [System.ComponentModel.Description("Liability")]
        Liability = 1,
    }

    public enum GroupByEnum
    {
        Id,
        Name
    }

    public enum GSTReturnFrequencyEnum
    {
        Quarterly = 0,
        Monthly = 1
    }

    public enum AuthenticationEnum
    {
        [System.ComponentModel.Description("GST Number")]
        GSTNumber = 0,
        [System.ComponentModel.Description("Aadhaar Number")]
        AadhaarNumber = 1
    }
}
