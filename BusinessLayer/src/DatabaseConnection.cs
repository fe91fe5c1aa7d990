using Common;
using DataLayer;
using EntityLayer;
using log4net;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace BusinessLayer
{
    /// <summary>
    /// The local database: the machine's settings file that names it, and its tables.
    /// </summary>
    public static class DatabaseConnection
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DatabaseConnection));

        /// <summary>
        /// Writes "Server=" (the folder of the SQLite database) and "Database=" lines to this machine's
        /// database settings file beside the program. Other lines of the file stay.
        /// </summary>
        public static void WriteDbSettings(string systemFilesPath, string databaseName)
        {
            var lines = File.Exists(CommonInfo.DB_SETTING_FILE_PATH) ? File.ReadAllLines(CommonInfo.DB_SETTING_FILE_PATH).ToList() : new List<string>();
            lines.RemoveAll(x => x.StartsWith("Server=") || x.StartsWith("Database="));
            lines.InsertRange(0, new[] { "Server=" + systemFilesPath, "Database=" + databaseName });
            File.WriteAllLines(CommonInfo.DB_SETTING_FILE_PATH, lines);
        }

        /// <summary>
        /// Creates the database and its tables where they are missing, on the given connection or
        /// on the one the settings name. False when the database can't be reached.
        /// </summary>
        public static bool CreateDatabase(string connectionString = null)
        {
            try
            {
                using var context = SuperInventoryContext.Create(connectionString);
                context.Database.EnsureCreated();
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Creating the database failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// True while the database does not exist yet or holds no company.
        /// </summary>
        public static bool IsSoftwareRunningFirstTime()
        {
            try
            {
                using var context = SuperInventoryContext.Create();
                return !context.GetService<IRelationalDatabaseCreator>().Exists() || !context.CompanyInformation.Any();
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
