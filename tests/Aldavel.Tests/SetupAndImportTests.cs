/*
 * Checks that the set-up window's folder choice decides where CreateDatabase puts the file,
 * starting from a database named for the 2024-25 year. Also checks that ImportAction carries a
 * party and a product from one year's file into the next. WriteDbSettings chooses the database
 * that every later manager opens, so a test switches databases just by writing the settings again.
 */
using BusinessLayer;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.Data.Sqlite;
using OldToNewDatabase;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// The start's database set-up window and the import of last year's data: the program has made
    /// the 2024-25 database in the system files folder.
    /// </summary>
    public class SetupAndImportTests : LocalDatabaseTest
    {
        public SetupAndImportTests() : base(Constant.DATABASE_PREFIX + "2024-25")
        {
        }

        public override void Dispose()
        {
            // Connections pooled by System.Data.SQLite are cleared as well as the
            // Microsoft.Data.Sqlite pool the base class clears, so none keeps a .db file open when
            // the folder is deleted.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            base.Dispose();
        }

        [Fact]
        public void The_folder_of_the_set_up_window_is_where_the_database_is_made_and_opened()
        {
            string chosen = Path.Combine(_folder, "Shop data");
            // As the set-up window's Save does.
            DatabaseConnection.WriteDbSettings(chosen, "Shop");
            Assert.True(DatabaseConnection.CreateDatabase());
            Assert.True(new ManagePartners().NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));

            // The file goes into the chosen subfolder, not into the folder the base class set up.
            Assert.False(File.Exists(Path.Combine(_folder, "Shop.db")));
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(chosen, "Shop.db"));
            connection.Open();
            Assert.Equal("Ravi Traders", new SqliteCommand("SELECT Name FROM Partners", connection).ExecuteScalar());
        }

        [Fact]
        public void Import_carries_last_years_party_and_product_into_the_new_year_the_program_made()
        {
            Assert.True(new ManagePartners().NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));
            Assert.True(new ManageProducts().NewProduct(new ProductListEntity { Name = "Rice 5kg", SellPriceA = 300, Unit = "BAG" }));
            DatabaseConnection.WriteDbSettings(_folder, Constant.DATABASE_PREFIX + "2025-26");
            Assert.True(DatabaseConnection.CreateDatabase());
            // The year names come from the .db files in the folder, without the prefix.
            Assert.Equal(new[] { "2024-25", "2025-26" }, new CommonFuncDI().CollectDbNames(_folder));

            // The paths the import window's DoImport makes of the two years chosen.
            new ImportAction().Import(Path.Combine(_folder, Constant.DATABASE_PREFIX + "2024-25.db"), Path.Combine(_folder, Constant.DATABASE_PREFIX + "2025-26.db"),
                new Dictionary<string, decimal>(), new Dictionary<string, decimal>());

            // The settings now name the 2025-26 file, so these look-ups read the year the import
            // filled.
            Assert.Single(new ManagePartners().GetPartyByName("Ravi Traders"));
            Assert.Single(new ManageProducts().GetProductByName("Rice", 0, 10, null));
        }
    }
}
