/*
 * Supplies product URL templates from app settings on demand. Constructing the class never touches
 * configuration. Each property read looks its key up again and throws ConfigurationErrorsException
 * if the key is absent, so a missing entry affects only the code paths that read that property.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadProduct
    {
        /// <summary>
        /// Shared by every property: the null-coalescing throw turns an absent key into an
        /// exception with the message "Missing key: " plus the key, instead of returning a null
        /// template.
        /// </summary>
        private string Get(string key) =>
            ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException($"Missing key: {key}");

        /// <summary>
        /// Key names are the literals passed to Get, so the app-settings entries must carry exactly
        /// these names, for example "AddProductWithCodesNBatch".
        /// </summary>
        public string AddProduct => Get("AddProduct");
        public string RemoveProduct => Get("RemoveProduct");
        public string ListProducts => Get("ListProducts");
        public string ModifyProduct => Get("ModifyProduct");
        public string ProductById => Get("ProductById");
        public string ProductByName => Get("ProductByName");
        public string ProductsByRange => Get("ProductsByRange");
        public string AddProductWithCodes => Get("AddProductWithCodes");
        public string AddProductWithCodesNBatch => Get("AddProductWithCodesNBatch");
        public string AddProductWithCategory => Get("AddProductWithCategory");
        public string ModifyProductWithCodes => Get("ModifyProductWithCodes");
        public string ModifyProductWithCodesNBatch => Get("ModifyProductWithCodesNBatch");
        public string ModifyProductWithCategory => Get("ModifyProductWithCategory");
        /// <summary>
        /// Reading a template twice does two lookups, so a caller that needs one value for a whole
        /// operation should keep it in a local.
        /// </summary>
        public string ProductsIQueryable => Get("ProductsIQueryable");
        public string ProductsIQueryableWithSearchText => Get("ProductsIQueryableWithSearchText");
        public string ProductsIQueryableExcludingOne => Get("ProductsIQueryableExcludingOne");
        public string ProductsIQueryableWithBatchNumber => Get("ProductsIQueryableWithBatchNumber");
        public string IsProductAlreadyExistByName => Get("IsProductAlreadyExistByName");
        public string IsProductAlreadyExistByNameOnly => Get("IsProductAlreadyExistByNameOnly");
        public string ListProductsByCategoryId => Get("ListProductsByCategoryId");
        public string GetProductByNameAndSalePrice => Get("GetProductByNameAndSalePrice");
        public string IsProductHasSingleBatchNumber => Get("IsProductHasSingleBatchNumber");
        public string IsMoreThanOneProductExistBySameName => Get("IsMoreThanOneProductExistBySameName");
        public string ProductsWithCodeAndType => Get("ProductsWithCodeAndType");
        public string ProductsWithCodeAndId => Get("ProductsWithCodeAndId");
        public string GetProductByAlias => Get("GetProductByAlias");
    }
}
