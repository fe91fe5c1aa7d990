using BusinessLayer;
using Common;
using CommonLib;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// A SQLite database that the settings file names, in a folder of its own, with company C1
    /// selected; the folder and the settings files go when the test ends.
    /// </summary>
    public abstract class LocalDatabaseTest : IDisposable
    {
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "aldavel-" + Guid.NewGuid());
        private readonly string _systemFilePath = CommonInfo.SystemFilePath;

        protected LocalDatabaseTest(string databaseName)
        {
            CommonInfo.SystemFilePath = _folder;
            DatabaseConnection.WriteDbSettings(_folder, databaseName);
            Assert.True(DatabaseConnection.CreateDatabase());
            new CommonFuncDI().SetSelectedCompanyId("C1");
        }

        public virtual void Dispose()
        {
            File.Delete(CommonInfo.DB_SETTING_FILE_PATH);
            CommonInfo.SystemFilePath = _systemFilePath;
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }
    }
}
