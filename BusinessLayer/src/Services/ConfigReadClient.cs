/*
 * Supplies client URL templates from app settings, looked up on each property read. An absent key
 * throws ConfigurationErrorsException at that read, not at construction.
 */
using System.Configuration;
using System.Runtime.CompilerServices;

namespace BusinessLayer.Services
{
    public class ConfigReadClient
    {
        private string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing key: {key}");


        public string AddClient => Get("AddClient");
        public string UpdateClient => Get("UpdateClient");
        public string ClientGetByMobile => Get("ClientGetByMobile");
    }
}
