/*
 * Resolves configuration values from the application config file and a per-user store,
 * implementing IFileConfig. BaseUrlAPI picks one of three address keys on every read, based on
 * marker files next to the executable and whether a debugger is attached. The path fields are
 * filled once at construction, preferring the per-user value and falling back to AppSettings.
 * BackupFilePath then checks that the path's drive root exists and otherwise substitutes a System
 * folder on an available drive. BaseUrlAPI and DatabaseName go through Get, which throws when a
 * key is absent.
 */
using System;
using System.Configuration;
using System.IO;

namespace CommonLib
{
    using log4net;
    using System.Reflection;
    using Aldavel.Utility;

    public class FileConfig : IFileConfig
    {
        public string _baseUrlAPI;
        public string BaseUrlAPI
        {
            get
            {
                string debugFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Debug.txt");
                string localFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Local.txt");

                // Local.txt or an attached debugger is checked first, so it wins even when
                // Debug.txt also exists. With neither file and no debugger, the production key is
                // used. The files are checked on every read, so adding or removing one takes
                // effect without a restart.
                if (File.Exists(localFile) || System.Diagnostics.Debugger.IsAttached)
                {
                    return Get("BaseURLAldavelWebAPILocal");
                }
                else if (File.Exists(debugFile))
                {
                    return Get("BaseURLAldavelWebAPITest");
                }
                else
                {
                    return Get("BaseURLAldavelWebAPIProd");
                }
            }
        }

        private string Get(string key)
        {
            // Only a missing key throws; a key that is present with an empty value returns the
            // empty string.
            return ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException("Missing key: " + key);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string DatabaseName
        {
            get
            {
                return Get("DatabaseName");
            }
        }
        /// <summary>
        /// Field initializers run once per instance at construction, so later per-user changes are
        /// not seen until SystemFilePath is set or a new FileConfig is made. Only null from the
        /// user store falls back; an empty string is kept.
        /// </summary>
        public string _systemFilePath = UserConfigManager.GetValue("SystemFilesPath") == null ? ConfigurationManager.AppSettings["SystemFilesPath"] : UserConfigManager.GetValue("SystemFilesPath");
        public string SystemFilePath
        {
            set { _systemFilePath = value; }
            get
            {
                return _systemFilePath;
            }
        }
        /// <summary>
        /// The same null-only fallback, written with ??. The path is validated later, in the
        /// BackupFilePath getter and setter, not here.
        /// </summary>
        public string _filesPath = UserConfigManager.GetValue("FilesPath") ?? ConfigurationManager.AppSettings["FilesPath"];
        public string BackupFilePath
        {
            get
            {
                // GetPathRoot gives "D:\" for "D:\Backups\Data", "" for a relative path and null
                // for null. Directory.Exists is false for the last two, so an unset or relative
                // path also takes the fallback branch.
                String pathRoot = Path.GetPathRoot(_filesPath);
                if (Directory.Exists(pathRoot))
                {
                    log.Info($"drive {pathRoot} exist.");
                    return _filesPath;
                }
                else
                {
                    // The getter writes the fallback back into _filesPath, so later reads start
                    // from it. With drives C:\ and D:\ the path becomes "D:\System", with only C:\
                    // it becomes "C:\System", and with no drives the old value is returned
                    // unchanged.
                    var drives = Directory.GetLogicalDrives();
                    if (drives.Length == 1)
                    {
                        _filesPath = Path.Combine(drives[0], "System");
                        log.Info($"Only one drive exist {drives[0]} exist.");
                    }
                    else if (drives.Length > 1)
                    {
                        _filesPath = Path.Combine(drives[1], "System");
                        log.Info($"More than one drive exist {drives[0]} and {drives[1]}");
                    }
                }

                return _filesPath;
            }
            set
            {
                // Null or empty skips the drive check and is stored as given. The next get then
                // takes the fallback branch, because the root is null or empty.
                if (!string.IsNullOrEmpty(value))
                {
                    String pathRoot = Path.GetPathRoot(value);
                    if (Directory.Exists(pathRoot))
                    {
                        _filesPath = value;

                        log.Info($"drive {pathRoot} exist.");
                    }
                    else
                    {
                        var drives = Directory.GetLogicalDrives();
                        if (drives.Length == 1)
                        {
                            _filesPath = Path.Combine(drives[0], "System");
                            log.Info($"Only one drive exist {drives[0]} exist.");
                        }
                        else if (drives.Length > 1)
                        {
                            _filesPath = Path.Combine(drives[1], "System");
                            log.Info($"More than one drive exist {drives[0]} and {drives[1]}");
                        }
                    }
                }
                else
                {
                    _filesPath = value;
                }
            }
        }

        public string _reportFolderPath = UserConfigManager.GetValue("ReportFolderPath") ?? ConfigurationManager.AppSettings["ReportFolderPath"];

        public string ReportFolderPath
        {
            get
            {
                return _reportFolderPath;
            }
            set
            {
                _reportFolderPath = value;
            }
        }

        public string FileName
        {
            get
            {
                // Any read throws NotSupportedException, including reads made through
                // IFileConfig.FileName.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The ConnectionStrings indexer returns null when no entry has that name, so reading
        /// .ConnectionString then throws NullReferenceException rather than a configuration error.
        /// UsePDF below returns null for a missing key.
        /// </summary>
        public string MySqlConnectionString => ConfigurationManager.ConnectionStrings["mySqlConnectionString"].ConnectionString;
        public string UsePDF => ConfigurationManager.AppSettings["UsePDF"];

        public string IsMultiUser
        {
            get
            {
                // Unlike the path fields, this is re-read on every access. Empty as well as null
                // counts as absent before it falls back to AppSettings.
                if (String.IsNullOrEmpty(UserConfigManager.GetValue("MultiUser")))
                    return ConfigurationManager.AppSettings["MultiUser"];
                else
                    return UserConfigManager.GetValue("MultiUser");
            }
        }
    }
}
