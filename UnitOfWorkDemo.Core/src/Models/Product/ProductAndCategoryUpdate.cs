/*
 * Bundles the update payloads for a product, its category and its sub-category into one request
 * body; any part left out binds as null.
 */
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCategoryUpdate
    {
        public ProductUpdateDTO ProductUpdateDTO { get; set; }
        public ProductCategoryUpdateDTO ProductCategoryUpdateDTO { get; set; }
        public ProductSubCategoryUpdateDTO ProductSubCategoryUpdateDTO { get; set; }
    }
}
