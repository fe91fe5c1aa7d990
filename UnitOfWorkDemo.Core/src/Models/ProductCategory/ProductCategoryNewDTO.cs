/*
 * Carries a category name and its company id for creating a product category.
 */
namespace UnitOfWorkDemo.Core.Models.ProductCategory
{
    public class ProductCategoryNewDTO
    {
        public string Category { get; set; }
        public string CompanyId { get; set; }
    }
}
