using System.Configuration;
using System.IO.Compression;
using Common;
using CommonLib;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The daily backup at the program's start: the SQLite database zipped for the backup mail.</summary>
    public class BackupTests : LocalDatabaseTest
    {
        public BackupTests() : base("Database-backup")
        {
        }

        [Fact]
        public void Zips_the_database_into_the_backup_folder_and_names_the_zip_for_the_mail()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string filesPath = config.AppSettings.Settings["FilesPath"].Value;
            // CopyDBFile and GetZipFilePath read FilesPath from the exe config. It is saved
            // pointing into the test folder, and the section is refreshed so ConfigurationManager
            // drops its cached copy.
            config.AppSettings.Settings["FilesPath"].Value = Path.Combine(_folder, "Backups");
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            try
            {
                CommonFunc.CopyDBFile();

                string zip = CommonFunc.GetZipFilePath();
                Assert.Equal(Path.Combine(_folder, "Backups"), Path.GetDirectoryName(zip));
                using var archive = ZipFile.OpenRead(zip);
                var entry = Assert.Single(archive.Entries);
                Assert.Equal("Database-backup.db", entry.Name);
                // The entry's uncompressed length must equal the database file's size, so the
                // whole file went into the zip.
                Assert.Equal(new FileInfo(Path.Combine(_folder, "Database-backup.db")).Length, entry.Length);
            }
            finally
            {
                // The old path is restored in finally so that a failing assertion does not leave
                // the saved config pointing into the test folder.
                config.AppSettings.Settings["FilesPath"].Value = filesPath;
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
            }
        }
    }
}
