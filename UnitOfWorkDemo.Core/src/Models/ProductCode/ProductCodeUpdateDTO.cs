/*
 * Carries a product code change; unlike the other code models, Id is declared without the ?
 * marker.
 */
namespace UnitOfWorkDemo.Core.Models.ProductCode
{
    public class ProductCodeUpdateDTO
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string ProductId { get; set; }
        public string CompanyId { get; set; }
    }
}
