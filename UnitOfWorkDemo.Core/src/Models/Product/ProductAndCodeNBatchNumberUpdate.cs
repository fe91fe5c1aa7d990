/*
 * Carries one product update together with lists of code and batch updates and the category and
 * sub-category updates; the batch list is named ProductBatchUpdateDTO while its element type is
 * BatchNumberUpdateDTO.
 */
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductCode;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductAndCodeNBatchNumberUpdate
    {
        public ProductUpdateDTO ProductUpdateDTO { get; set; }
        public List<ProductCodeUpdateDTO> ProductCodeUpdateDTO { get; set; }
        public List<BatchNumberUpdateDTO> ProductBatchUpdateDTO { get; set; }
        public ProductCategoryUpdateDTO ProductCategoryUpdateDTO { get; set; }
        public ProductSubCategoryUpdateDTO ProductSubCategoryUpdateDTO { get; set; }
    }
}
