using System.Data.SQLite;
using System.Data;

namespace OldToNewDatabase
{
    /// <summary>
    /// Provides functionality to import tables and data from an old database to a new database.
    /// </summary>
    public class ImportAction
    {
        /// <summary>
        /// Imports tables and data from an old database to a new database.
        /// </summary>
        /// <param name="oldDatabasePath">The file path of the old database.</param>
        /// <param name="newDatabasePath">The file path of the new database.</param>
        public void Import(string oldDatabasePath, string newDatabasePath, Dictionary<string,decimal> openingBalances, Dictionary<string,decimal> openingStock)
        {
            string oldConnectionString = $"Data Source={oldDatabasePath};Version=3;";
            string newConnectionString = $"Data Source={newDatabasePath};Version=3;";

            // Errors are written to the console and not rethrown; tables already copied stay in
            // the new file because no transaction wraps the steps.
            try
            {
                using (var oldDbConnection = new SQLiteConnection(oldConnectionString))
                using (var newDbConnection = new SQLiteConnection(newConnectionString))
                {
                    // Open connections
                    oldDbConnection.Open();
                    newDbConnection.Open();

                    // Attach the old database to the new one
                    var attachCommand = new SQLiteCommand("ATTACH DATABASE @OldDatabasePath AS oldDb;", newDbConnection);
                    // Attaching exposes the old file as oldDb on the new connection, so each table
                    // copies with one INSERT…SELECT statement instead of row by row in C#.
                    attachCommand.Parameters.AddWithValue("@OldDatabasePath", oldDatabasePath);
                    attachCommand.ExecuteNonQuery();

                    // Get the list of tables from the old database
                    var tablesCommand = new SQLiteCommand("SELECT name, sql FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%';", oldDbConnection);
                    // Names starting with sqlite_, such as sqlite_sequence, are skipped because
                    // SQLite creates and maintains them itself.
                    using (var tablesReader = tablesCommand.ExecuteReader())
                    {
                        while (tablesReader.Read())
                        {
                            string tableName = tablesReader.GetString(0);
                            string createTableSql = tablesReader.GetString(1);

                            // Create the table in the new database
                            Console.WriteLine($"Creating table: {tableName}");
                            // The stored CREATE statement rebuilds each table with the old columns
                            // and constraints; a table the new file already has is kept.
                            var existsCommand = new SQLiteCommand("SELECT COUNT(*) FROM main.sqlite_master WHERE type='table' AND name=@TableName;", newDbConnection);
                            existsCommand.Parameters.AddWithValue("@TableName", tableName);
                            if (Convert.ToInt64(existsCommand.ExecuteScalar()) == 0)
                                using (var createTableCommand = new SQLiteCommand(createTableSql, newDbConnection))
                                {
                                    createTableCommand.ExecuteNonQuery();
                                }

                            // Copy data from the old database to the new database
                            Console.WriteLine($"Copying data for table: {tableName}");
                            // Wrapping in quotes and doubling inner quotes keeps any name a valid
                            // identifier, e.g. my"tbl becomes "my""tbl".
                            string quotedTableName = "\"" + tableName.Replace("\"", "\"\"") + "\"";
                            // SELECT * relies on matching column order, which holds because the
                            // table was created from the same SQL or by the same program.
                            string copyDataSql = $@"
                                INSERT INTO {quotedTableName} 
                                SELECT * FROM oldDb.{quotedTableName};
                            ";
                            using (var copyDataCommand = new SQLiteCommand(copyDataSql, newDbConnection))
                            {
                                copyDataCommand.ExecuteNonQuery();
                            }
                        }
                    }
                    // Opening values run only after every table is copied, since the UPDATEs need
                    // the Partners and Products rows; a key with no row updates zero rows and is
                    // only logged.
                    SetOpeningBalance(openingBalances, newDbConnection);
                    SetOpeningStock(openingStock, newDbConnection);
                    Console.WriteLine("Data migration completed successfully!");
                }
            }
            catch (SQLiteException sqlEx)
            {
                Console.WriteLine($"SQLite error: {sqlEx.Message}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
            }
        }
        /// <summary>
        /// Keys are Partners Ids bound as text; each entry runs its own UPDATE, and an empty
        /// dictionary changes nothing.
        /// </summary>
        static void SetOpeningBalance(Dictionary<string, decimal> openingBalances, SQLiteConnection newDbConnection)
        {
            foreach (var entry in openingBalances)
            {
                string partyId = entry.Key;
                decimal openingBalance = entry.Value;

                string updateCommandSql = $@"
                    UPDATE Partners 
                    SET OpeningBalance = @OpeningBalance 
                    WHERE Id = @PartyId;
                ";

                using var updateCommand = new SQLiteCommand(updateCommandSql, newDbConnection);
                updateCommand.Parameters.AddWithValue("@OpeningBalance", openingBalance);
                updateCommand.Parameters.AddWithValue("@PartyId", partyId);

                int rowsAffected = updateCommand.ExecuteNonQuery();
                Console.WriteLine($"Updated PartyId {partyId} with OpeningBalance {openingBalance} (Rows affected: {rowsAffected})");
            }
        }
        /// <summary>
        /// Same pattern as the balances, against Products.Id and OpeningStock.
        /// </summary>
        static void SetOpeningStock(Dictionary<string, decimal> openingStocks, SQLiteConnection newDbConnection)
        {
            foreach (var entry in openingStocks)
            {
                string productId = entry.Key;
                decimal openingStock = entry.Value;

                string updateCommandSql = $@"
                    UPDATE Products 
                    SET OpeningStock = @OpeningStock 
                    WHERE Id = @ProductId;
                ";

                using var updateCommand = new SQLiteCommand(updateCommandSql, newDbConnection);
                updateCommand.Parameters.AddWithValue("@OpeningStock", openingStock);
                updateCommand.Parameters.AddWithValue("@ProductId", productId);

                int rowsAffected = updateCommand.ExecuteNonQuery();
                Console.WriteLine($"Updated ProductId {productId} with OpeningStock {openingStock} (Rows affected: {rowsAffected})");
            }
        }
    }
}
