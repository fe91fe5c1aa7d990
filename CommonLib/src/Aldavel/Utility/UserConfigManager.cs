/*
 * Reads and writes app settings through a per-user override file, User.config, which sits on top
 * of the application's own config. The file is found through a relative path. Reads prefer a
 * non-empty value from User.config and otherwise fall back to the application setting; writes go
 * only to User.config.
 */
using System.Configuration;
using System.IO;
using System.Xml;

namespace Aldavel.Utility
{
    public static class UserConfigManager
    {
        private const string UserConfigFile = "User.config";

        public static string GetValue(string key)
        {
            if (File.Exists(UserConfigFile))
            {
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = UserConfigFile }, ConfigurationUserLevel.None);

                string userValue = null;
                if (config.AppSettings.Settings[key] != null)
                    userValue = config.AppSettings.Settings[key].Value;

                // An empty override counts as absent, so a key set to an empty string still
                // returns the application value.
                if (!string.IsNullOrEmpty(userValue))
                    return userValue;
                else
                    return ConfigurationManager.AppSettings[key];

            }
            else
            {
                return ConfigurationManager.AppSettings[key];
            }
        }

        public static void SetValue(string key, string value)
        {
            // If User.config doesn't exist, create it
            if (!File.Exists(UserConfigFile))
            {
                // A minimal configuration document with an empty appSettings element is written
                // first, so the mapped configuration has a section to load and add to.
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml("<configuration></configuration>");
                var appSettingsNode = xmlDoc.CreateElement("appSettings");
                xmlDoc.DocumentElement.AppendChild(appSettingsNode);
                xmlDoc.Save(UserConfigFile);
            }

            // Open User.config
            var userConfig = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = UserConfigFile },
                ConfigurationUserLevel.None);

            var settings = userConfig.AppSettings.Settings;

            // Adding a key that already exists would throw, so an existing entry is updated in
            // place instead.
            if (settings[key] == null)
                settings.Add(key, value);
            else
                settings[key].Value = value;

            // Modified mode writes only the settings that changed back to User.config.
            userConfig.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings"); // Refresh runtime
        }
    }
}
