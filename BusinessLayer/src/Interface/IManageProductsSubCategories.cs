/*
 * Declares product-subcategory management: full, searched and paged listing, listing by category
 * id, a count, lookup by name, by category and name, or by id, and create, modify and delete.
 */
using EntityLayer;
using System.Collections.Generic;

namespace BusinessLayer.Interface
{
    public interface IManageProductsSubCategories
    {
        List<ProductSubCategoryEntity> ListProductSubCategories();
        ProductSubCategoryEntity GetProductSubCategoryByName(string name);

        /// <summary>
        /// A single string argument binds to the name-only overload above; this one takes a
        /// category id before the name.
        /// </summary>
        ProductSubCategoryEntity GetProductSubCategoryByName(string categoryId, string name);
        ProductSubCategoryEntity GetProductSubCategoryById(string subcategoryId);

        List<ProductSubCategoryEntity> ListProductSubCategories(string searchText);
        List<ProductSubCategoryEntity> ListProductCategoriesByCategoryId(string categoryId, int startingIndex, int numberOfRecords, object sortData);
        int GetTotalProductsCategoryCount(object sortData);
        /// <summary>
        /// categoryId defaults to null when omitted.
        /// </summary>
        List<ProductSubCategoryEntity> ListProductSubCategories(int startingIndex, int numberOfRecords, object sortData, string categoryId=null);
        bool NewProductSubCategory(ProductSubCategoryEntity subcategoryEntity);
        bool DeleteProductSubCategory(ProductSubCategoryEntity subcategory);
        bool ModifyProductSubCategory(ProductSubCategoryEntity subcategoryEntity);
    }
}
