/*
 * Supplies sub-category URL templates, each fetched from app settings on every property read.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    // Configuration reader for Product Sub Category web API endpoints
    public class ConfigReadProductSubCategory
    {
        /// <summary>
        /// A static lookup. The thrown ConfigurationErrorsException reads "Missing configuration
        /// key: " plus the key, for example "Missing configuration key: ProductSubCategoryById", so
        /// the absent entry can be found from the message alone.
        /// </summary>
        private static string Get(string key) =>
            ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException($"Missing configuration key: {key}");
        public string AddProductSubCategory => Get("AddProductSubCategory");
        public string RemoveProductSubCategory => Get("RemoveProductSubCategory");
        public string ListProductSubCategories => Get("ListProductSubCategories");
        public string ModifyProductSubCategory => Get("ModifyProductSubCategory");
        public string ProductSubCategoryById => Get("ProductSubCategoryById");
        public string ProductSubCategoryByName => Get("ProductSubCategoryByName");
        public string ProductSubCategoryByComId => Get("ProductSubCategoryByComId");
        public string ProductSubCategoriesByRange => Get("ProductSubCategoriesByRange");
        /// <summary>
        /// The key text is used exactly as written, including "ProductSubs", so the config entry
        /// must match it.
        /// </summary>
        public string GetTotalProductSubsCategoryCount => Get("GetTotalProductSubsCategoryCount");
    }
}
