/*
 * Supplies the batch-number URL templates used by ManageBatchNumbersAPI. Each property reads app
 * settings on every access and throws ConfigurationErrorsException naming the key if it is absent.
 */
using System.Configuration;
using System.Runtime.CompilerServices;

namespace BusinessLayer.Services
{
    public class ConfigReadBatchNumber
    {
        private string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing key: {key}");


        public string GetBatchNumberByProductId => Get("GetBatchNumberByProductId");
        public string GetBatchNumberEntityByBatchNumber => Get("GetBatchNumberEntityByBatchNumber");
    }
}
