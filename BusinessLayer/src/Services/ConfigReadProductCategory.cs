/*
 * Supplies product-category URL templates, each looked up in app settings on every property read.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    // Configuration reader for Product Category web API endpoints
    public class ConfigReadProductCategory
    {
        /// <summary>
        /// Static because it uses no instance state. An absent key throws with the message "Missing
        /// configuration key: " followed by the key, worded differently from the "Missing key:"
        /// used by several other readers.
        /// </summary>
        private static string Get(string key) =>
            ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException($"Missing configuration key: {key}");
        public string AddProductCategory => Get("AddProductCategory");
        public string RemoveProductCategory => Get("RemoveProductCategory");
        public string ListProductCategories => Get("ListProductCategories");
        public string ModifyProductCategory => Get("ModifyProductCategory");
        public string ProductCategoryById => Get("ProductCategoryById");
        public string ProductCategoryByName => Get("ProductCategoryByName");
        public string ProductCategoryByComId => Get("ProductCategoryByComId");
        public string ProductCategoriesByRange => Get("ProductCategoriesByRange");
        public string GetTotalProductsCategoryCount => Get("GetTotalProductsCategoryCount");
    }
}
