// The fixed texts and the decimal places GenerateHtml prints with.
namespace Aldavel.ViewModel
{
    public static class CommonProperties
    {
        /// <summary>
        /// As a const, this value is copied into each compiled caller, so a change takes effect
        /// only where the callers are rebuilt.
        /// </summary>
        public const int DecimalPlaces = 2;
        public const string Empty = "";
        public const string Plus = "+";
        /// <summary>
        /// Minus and Hypen hold the same text and are kept as two separate members.
        /// </summary>
        public const string Minus = "-";
        public const string Hypen = "-";
        public const string OpenBracket = "(";
        public const string CloseBracketAndComma = "),";
        public const char Comma = ',';
        public const string Kms = " Kms";
        public const string Cancelled = "Cancelled";
        public const string Quotation = "Quotation";
        public const string TaxInvoice = "Tax Invoice";
        public const string Invoice = "Invoice";
    }
}
