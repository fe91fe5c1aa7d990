/*
 * Holds string constants whose values are the PascalCase form of their own names, so other code
 * can use these keys without repeating string literals; the class has no other members, and the
 * compiler inlines these constants at each place they are used.
 */
namespace Aldavel.Utility
{
    public class ConstantUtility
    {
        public const string SHOW_PURCHASE_WITH_OR_WITHOUT_TAX = "ShowPurchaseWithOrWithoutTax";
        public const string REPEAT_FIRST_ITEM_DISCOUNT = "RepeatFirstItemDiscount";
        public const string SHOW_AMOUNT_AFTER_DISCOUNT = "ShowAmountAfterDiscount";
        public const string INVOICE_POSTFIX = "InvoicePostfix";
        public const string SHOW_DISPATCH_FROM = "ShowDispatchFrom";
        public const string SHOW_SHIP_TO_NAME = "ShowShipToName";
        public const string SHOW_SHIP_TO_ADDRESS = "ShowShipToAddress";
        public const string SHOW_NET_RATE_COLUMN = "ShowNetRateColumn";
        public const string UNIT_PRICE_COLUMN = "UnitPriceColumn";

    }
}
