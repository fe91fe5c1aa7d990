/*
 * Groups a new product with its list of product codes and its category and sub-category payloads;
 * unlike ProductAndCodeNBatchNew, it carries no batch numbers.
 */
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductCode;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCodeNew
    {
        public ProductNewDTO ProductNewDTO { get; set; }
        public List<ProductCodeNewDTO> ProductCodeNewDTO { get; set; }
        public ProductCategoryPost ProductCategoryNewDTO { get; set; }
        public ProductSubCategoryPost ProductSubCategoryNewDTO { get; set; }
    }
}
