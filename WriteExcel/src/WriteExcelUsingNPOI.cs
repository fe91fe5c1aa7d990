/*
 * Builds an .xlsx workbook with one sheet and writes it to the given path. The first row holds the
 * column names in bold, and each non-blank line of the text becomes a data row below it.
 */
using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.IO;
using System.Text;

namespace WriteExcel
{
    public class WriteExcelUsingNPOI
    {
        public void CreateFormattedExcel(string filePath, List<string> columnNames, StringBuilder commaSeparatedValues)
        {
            XSSFWorkbook wb = new XSSFWorkbook();
            ISheet ws = wb.CreateSheet("Sheet1");

            // Set the font for the header row
            IFont headerFont = wb.CreateFont();
            headerFont.IsBold = true;

            ICellStyle headerStyle = wb.CreateCellStyle();
            headerStyle.SetFont(headerFont);

            // Create header row
            IRow headerRow = ws.CreateRow(0);
            int headerCellIndex = 0;

            foreach (string columnName in columnNames)
            {
                ICell headerCell = headerRow.CreateCell(headerCellIndex);
                headerCell.SetCellValue(columnName);

                headerCell.CellStyle = headerStyle;

                // Widths are in 1/256ths of a character. For example, "Amount" (6 characters) gets
                // (6 + 2) * 256 = 2048, which leaves two characters of padding.
                ws.SetColumnWidth(headerCellIndex, (columnName.Length + 2) * 256);

                // Headers starting with these prefixes instead get a fixed 6400, which is 25
                // characters wide.
                if (columnName.StartsWith("Party") || columnName.StartsWith("State") || columnName.StartsWith("Name") || columnName.StartsWith("GST Number"))
                {
                    ws.SetColumnWidth(headerCellIndex, 6400);
                }

                headerCellIndex++;
            }

            // One row per line, whichever line break the caller used; blank lines give no row.
            string[] rows = commaSeparatedValues.ToString().Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Data starts at row 1 because row 0 holds the headers.
            int rowNum = 1;

            foreach (string rowData in rows)
            {
                IRow dataRow = ws.CreateRow(rowNum);
                int dataCellIndex = 0;

                // Split the row data into cells
                string[] cells = rowData.Split("[~COMMA~]");

                foreach (string cellData in cells)
                {
                    dataRow.CreateCell(dataCellIndex).SetCellValue(cellData);
                    dataCellIndex++;
                }

                rowNum++;
            }

            // FileMode.Create overwrites any existing file.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                wb.Write(stream);
            }
        }
    }
}
