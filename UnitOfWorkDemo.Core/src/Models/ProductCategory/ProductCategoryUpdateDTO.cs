/*
 * Carries a product category's id, name and company id for an update.
 */
namespace UnitOfWorkDemo.Core.Models.ProductCategory
{
    public class ProductCategoryUpdateDTO
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string CompanyId { get; set; }
    }
}
