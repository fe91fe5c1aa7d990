/*
 * Bundles a new product with the category and sub-category to create alongside it, so one request
 * body carries all three.
 */
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCategoryNew
    {
        public ProductNewDTO ProductNewDTO { get; set; }
        public ProductCategoryPost ProductCategoryNewDTO { get; set; }
        public ProductSubCategoryPost ProductSubCategoryNewDTO { get; set; }
    }
}
