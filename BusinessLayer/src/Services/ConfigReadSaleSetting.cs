/*
 * Supplies the four transaction-setting URL templates from app settings, each looked up on every
 * property read. An absent key throws ConfigurationErrorsException naming it.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadSaleSetting
    {
        private string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing key: {key}");


        public string AddTransactionSetting => Get("AddTransactionSetting");
        public string UpdateTransactionSetting => Get("UpdateTransactionSetting");
        public string GetTransactionSetting => Get("GetTransactionSetting");
        public string DeleteTransactionSetting => Get("DeleteTransactionSetting");

    }
}
