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
            var rows = new StringBuilder();
            rows.Append("Ravi Traders[~COMMA~]Kerala[~COMMA~]32AAAAA0000A1Z5\r");
            rows.Append("Anu Stores[~COMMA~]Goa[~COMMA~]30BBBBB1111B1Z1");
            try
            {
                new WriteExcelUsingNPOI().CreateFormattedExcel(file, new List<string> { "Party Name", "State", "GST Number" }, rows);

                using var stream = File.OpenRead(file);
                var sheet = new XSSFWorkbook(stream).GetSheet("Sheet1");
                Assert.Equal("Party Name", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Kerala", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("30BBBBB1111B1Z1", sheet.GetRow(2).GetCell(2).StringCellValue);
                Assert.Equal(6400, sheet.GetColumnWidth(0));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
