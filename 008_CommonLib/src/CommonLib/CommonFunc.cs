using System;
using System.IO;

namespace CommonLib
{
    /// <summary>
    /// Static helpers shared by every part: financial-year text, receipt numbers, states, GST
    /// amounts, enum texts, dates and the settings files.
    /// </summary>
    public static class CommonFunc
    {
        /// <summary>
        /// The financial year (April to March) of a date in short form: 10 May 2024 gives "24-25",
        /// 10 Feb 2025 also gives "24-25".
        /// </summary>
        public static string ToFinancialYearShort(DateTime date)
        {
            int startYear = date.Month >= 4 ? date.Year : date.Year - 1;
            return $"{startYear % 100:00}-{(startYear + 1) % 100:00}";
        }

        /// <summary>
        /// Reads this machine's database settings file: one "Name=value" per line, "Server" the
        /// folder of the database files and "Database" its name, e.g. "Database=Database-2024-25".
        /// A value missing from the file leaves its argument as it was.
        /// </summary>
        public static void ReadDbSettings(ref string server, ref string databaseName, string filePath)
        {
            if (!File.Exists(filePath))
                return;
            foreach (var line in File.ReadAllLines(filePath))
            {
                int index = line.IndexOf('=');
                if (index < 0)
                    continue;
                var name = line.Substring(0, index).Trim();
                var value = line.Substring(index + 1).Trim();
                if (name.Equals("Server", StringComparison.OrdinalIgnoreCase))
                    server = value;
                else if (name.Equals("Database", StringComparison.OrdinalIgnoreCase))
                    databaseName = value;
            }
        }
    }
}
