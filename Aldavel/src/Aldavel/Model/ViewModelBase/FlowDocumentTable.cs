/*
 * Builds a printable WPF FlowDocument from a list of objects by reflection. The public property
 * names of the first item become the column headers, and each item's property values, turned into
 * text, fill one row. The document runs as a store-name title, a client line, one table with a
 * centred heading row, a header row and data rows, then a Total paragraph with Footer. Set List,
 * Heading, CustomerName and Footer before calling GetFlowDocumentTable, which rebuilds the column
 * list on every call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Common;

namespace Aldavel.Model.ViewModelBase
{
    public class FlowDocumentTable<Entity>
    {
        private List<Entity> _list;
        public List<Entity> List { get => _list; set => _list = value; }


        public string Heading { get;  set; }

        public string CustomerName { get;  set; }
      
        public string Footer { get; set; }


        /// <summary>
        /// Refilled by each GetFlowDocumentTable call and used for the column count and the header
        /// texts.
        /// </summary>
        private List<string> columns;

        public FlowDocument GetFlowDocumentTable()        {
            // List must be non-null and hold at least one item, or this line throws; the columns
            // come from this first item's runtime type.
            Entity entity = _list[0];

            columns = new List<string>();

            foreach (PropertyInfo propertyInfor in entity.GetType().GetProperties())
            {
                columns.Add(propertyInfor.Name);
                Console.WriteLine("{0}={1}", propertyInfor.Name, propertyInfor.GetValue(entity, null));
            }
            FlowDocument document = new FlowDocument();
            Paragraph tp = new Paragraph(new Run(CommonInfo.StoreName));
            tp.FontSize = 36;
            document.Blocks.Add(tp);

            tp = new Paragraph(new Run("Client Name : " + CustomerName));
            tp.FontSize = 14;
            tp.FontStyle = FontStyles.Italic;
            tp.TextAlignment = TextAlignment.Left;
            tp.Foreground = Brushes.Gray;

            document.Blocks.Add(tp);

            document.PageWidth = PrintLayout.A4.Size.Width;
            document.PageHeight = PrintLayout.A4.Size.Height;
            document.PagePadding = PrintLayout.A4.Margin;
            document.ColumnWidth = PrintLayout.A4.ColumnWidth;

            var tbl = new Table();
            document.Blocks.Add(tbl);

            tbl.CellSpacing = 5;
            tbl.Background = Brushes.White;

          
            // Columns alternate colour by index: with three columns, indexes 0 and 2 are beige and
            // index 1 is light steel blue.
            int ncolumns = columns.Count;
            for (int icol = 0; icol < ncolumns; icol++)
            {
                tbl.Columns.Add(new TableColumn());

                if (icol % 2 == 0)
                {
                    tbl.Columns[icol].Background = Brushes.Beige;
                }
                else
                {
                    tbl.Columns[icol].Background = Brushes.LightSteelBlue;
                }
            }
            tbl.RowGroups.Add(new TableRowGroup());

            tbl.RowGroups[0].Rows.Add(new TableRow());
            TableRow currentRow;
            // Row 0 of the single row group holds the heading in one cell spanning every column;
            // row 1 then holds the column names.
            currentRow = tbl.RowGroups[0].Rows[0];
            currentRow.Background = Brushes.Silver;
            currentRow.FontSize = 40;
            currentRow.FontWeight = FontWeights.Bold;
            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(this.Heading))));
            currentRow.Cells[0].ColumnSpan = columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Center;
            tbl.RowGroups[0].Rows.Add(new TableRow());
            currentRow = tbl.RowGroups[0].Rows[1];
            currentRow.FontSize = 18;
            currentRow.FontWeight = FontWeights.Bold;
            foreach (string strColumn in columns)
            {
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run(strColumn))));
            }

            //data added 
            foreach (Entity entityItem in _list)
            {
                tbl.RowGroups[0].Rows.Add(new TableRow());
                // The row just added is the last one, so it is fetched at Count - 1.
                currentRow = tbl.RowGroups[0].Rows[tbl.RowGroups[0].Rows.Count - 1];

                currentRow.FontSize = 12;
                currentRow.FontWeight = FontWeights.Normal;

                // Cells follow the same GetProperties order as the header row, so values line up
                // under their names as long as every item has the first item's runtime type.
                foreach (PropertyInfo propertyInfor in entityItem.GetType().GetProperties())
                {
                    // Convert.ToString turns a null property value into an empty string, so the
                    // cell is still created and later cells do not shift left.
                    string strColumn = Convert.ToString(propertyInfor.GetValue(entityItem, null));
                    currentRow.Cells.Add(new TableCell(new Paragraph(new Run(strColumn))));
                }
            }
           
            //Footer 
            tp = new Paragraph(new Run("Total  " + Footer));
            tp.FontSize = 36;
            document.Blocks.Add(tp);

            return document;
        }
    }
}
