/*
 * Carries an update for one product with its list of product-code updates and its category and
 * sub-category updates, in one body without batch data.
 */
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductCode;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCodeUpdate
    {
        public ProductUpdateDTO ProductUpdateDTO { get; set; }
        public List<ProductCodeUpdateDTO> ProductCodeUpdateDTO { get; set; }
        public ProductCategoryUpdateDTO ProductCategoryUpdateDTO { get; set; }
        public ProductSubCategoryUpdateDTO ProductSubCategoryUpdateDTO { get; set; }
    }
}
