/*
 * Opens the workbook for reading while still letting other programs write to it, and picks the
 * named sheet or else the first one. The header row, found after the skipped rows, sets the
 * columns. Every later row is read as displayed text, and rows that are entirely empty are
 * dropped.
 */
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ExcelReader
{
    /// <summary>
    /// Reads one sheet of an .xlsx file into a table, for the product, party and GSTR imports. The
    /// first row after the skipped rows names the columns; an empty cell is DBNull.
    /// </summary>
    public static class ReadExcel
    {
        public static DataTable ReadExcelFiles(string filePath, string sheetName = null, int rowsToSkip = 0)
        {
            using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var workbook = new XSSFWorkbook(stream);
            // If no sheet has that name, the method returns an empty table with no columns.
            ISheet sheet = sheetName == null ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName);
            var table = new DataTable();
            if (sheet == null) return table;

            var formatter = new DataFormatter();
            // rowsToSkip counts from the first row that has data, so with a first row of 0 and
            // rowsToSkip 2, row 2 is the header.
            IRow header = sheet.GetRow(sheet.FirstRowNum + rowsToSkip);
            if (header == null) return table;
            for (int c = 0; c < header.LastCellNum; c++)
            {
                string name = formatter.FormatCellValue(header.GetCell(c)).Trim();
                // A blank or repeated header takes a name from its position, so a second "Rate" in
                // the third cell becomes "Column3".
                if (name.Length == 0 || table.Columns.Contains(name)) name = "Column" + (c + 1);
                table.Columns.Add(name);
            }

            for (int r = header.RowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                DataRow dataRow = table.NewRow();
                bool any = false;
                // Cells beyond the header's width are ignored.
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    string text = formatter.FormatCellValue(row.GetCell(c));
                    if (text.Length == 0) continue;
                    dataRow[c] = text;
                    any = true;
                }
                if (any) table.Rows.Add(dataRow);
            }
            return table;
        }
    }
}
