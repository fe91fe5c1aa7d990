/*
 * Holds the string values that fill a report template's bracketed placeholders.
 */
namespace Aldavel.ViewModel.Lists
{
    public class Inventory
    {
        public string ReportDate { get; set; }
        public string Data { get; set; }
        public string StoreName { get; set; }
        public string StoreAddressLine1 { get; set; }
    }
}
