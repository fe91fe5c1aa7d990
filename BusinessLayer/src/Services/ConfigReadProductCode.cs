/*
 * Supplies product-code URL templates from app settings, each read again on every property access.
 * A property whose key is absent throws ConfigurationErrorsException only when it is read, and the
 * other properties stay usable.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadProductCode
    {

        private string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing key: {key}");


        public string GetProductCodeByProductId => Get("GetProductCodeByProductId");
        public string GetProductCodeByProductIdRange => Get("GetProductCodeByProductIdRange");
        public string GetSoldProductCodeByProductId => Get("GetSoldProductCodeByProductId");
        public string GetUnsoldProductCodeByProductId => Get("GetUnsoldProductCodeByProductId");
        public string ListProductCodes => Get("ListProductCodes");
    }
}
