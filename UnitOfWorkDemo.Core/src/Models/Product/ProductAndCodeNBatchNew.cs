/*
 * Groups a new product with its category, sub-category, a list of product codes and a list of
 * batch numbers, so one request can create all of them together.
 */
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.BatchNumber;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductCode;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCodeNBatchNew
    {
        public ProductNewDTO ProductNewDTO { get; set; }
        public List<ProductCodeNewDTO> ProductCodeNewDTO { get; set; }
        public ProductCategoryPost ProductCategoryNewDTO { get; set; }
        public ProductSubCategoryPost ProductSubCategoryNewDTO { get; set; }
        public List<BatchNumberDTO> BatchNumbers { get; set; }
    }
}
