using System.Text;
using NPOI.XSSF.UserModel;
using WriteExcel;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The list screens' export to a spreadsheet.</summary>
    public class SpreadsheetExportTests
    {
        [Fact]
        public void Writes_header_and_rows_that_read_back()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // Rows as the callers build them: cells joined by the separator token, rows ended by
            // AppendLine (the reports, which also start with one) or by "\r" (parties, products).
            var rows = new StringBuilder();
            rows.AppendLine();
            rows.AppendLine("Ravi Traders, Kochi[~COMMA~]Kerala[~COMMA~]32AAAAA0000A1Z5");
            rows.Append("Anu Stores[~COMMA~]Goa[~COMMA~]30BBBBB1111B1Z1\r");
            rows.Append("Mehta & Co[~COMMA~]Delhi[~COMMA~]07CCCCC2222C1Z2\r\n");
            try
            {
                new WriteExcelUsingNPOI().CreateFormattedExcel(file, new List<string> { "Party Name", "State", "GST Number" }, rows);

                using var stream = File.OpenRead(file);
                var sheet = new XSSFWorkbook(stream).GetSheet("Sheet1");
                Assert.Equal("Party Name", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Ravi Traders, Kochi", sheet.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal("Kerala", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("30BBBBB1111B1Z1", sheet.GetRow(2).GetCell(2).StringCellValue);
                Assert.Equal("Mehta & Co", sheet.GetRow(3).GetCell(0).StringCellValue);
                Assert.Equal(3, sheet.LastRowNum);
                Assert.Equal(6400, sheet.GetColumnWidth(0));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
