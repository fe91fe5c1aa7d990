/*
 * Carries a looked-up price, its batch number and its discount.
 */
namespace Aldavel.ViewModel.Tables.Edit
{
    public class LastPriceReturn
    {
        public decimal Price { get; set; }
        public string BatchNumber { get; set; }
        public decimal Discount { get; set; }
    }

}
