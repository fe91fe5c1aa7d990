/*
 * Carries a sub-category name with its category id and company id.
 */
namespace UnitOfWorkDemo.Core.Models.ProductSubCategory
{
    public class ProductSubCategoryNewDTO
    {
        public string Name { get; set; }
        public string CategoryId { get; set; }
        public string CompanyId { get; set; }
    }
}
