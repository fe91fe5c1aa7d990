/*
 * Declares product-category management: full, searched and paged listing, a count, lookup by id or
 * name, and create, modify and delete that return success flags.
 */
using System.Collections.Generic;
using EntityLayer;

namespace BusinessLayer.Interface
{
    public interface IManageProductCategory
    {
        List<ProductCategoryEntity> ListProductCategories();
        ProductCategoryEntity GetCategoryById(string categoryId);
        ProductCategoryEntity GetCategoryByName(string categoryName);
        List<ProductCategoryEntity> ListProductCategories(string searchText);
        /// <summary>
        /// sortData is typed object here and in the paged listing, so any value compiles.
        /// </summary>
        int GetTotalProductsCategoryCount(object sortData);
        List<ProductCategoryEntity> ListProductCategories(int startingIndex, int numberOfRecords, object sortData);
        bool NewProductCategory(ProductCategoryEntity category);
        bool DeleteProductCategory(ProductCategoryEntity category);
        bool ModifyProductCategory(ProductCategoryEntity category);
    }
}
