/*
 * Builds a supplier invoice PDF with PdfPig and checks what ExtractPDF reads from it. It expects
 * the header fields from three text lines and one product from each table row. WriteInvoicePdf
 * returns the path of a new file in the temporary folder, and the test deletes that file when
 * done.
 */
using CommonLib;
using ExtractPDFTextLib;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The purchase screen's import of a supplier's invoice PDF.</summary>
    public class InvoiceImportTests
    {
        /// <summary>
        /// A supplier's invoice of two products as a PDF file in the temporary folder.
        /// </summary>
        internal static string WriteInvoicePdf()
        {
            string pdfPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            var builder = new PdfDocumentBuilder();
            var page = builder.AddPage(PageSize.A4);
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // Lines move down the page 14 points at a time, starting at y 786.
            double y = 800;
            foreach (string line in new[] { "SHREE MEDICAL AGENCIES, 12/4 MG Road Kochi", "Phone: 9876543210 E-Mail: sales@shree.in",
                                            "Invoice No: A25-0042 Invoice Date: 05-03-2025" })
            {
                page.AddText(line, 10, new PdfPoint(40, y -= 14), font);
            }
            // Table rows as a printed invoice places them: each cell on its own, with no space
            // characters between the cells.
            foreach (string[] row in new[] {
                new[] { "1", "10", "CIPLA", "10*10", "PARACETAMOL 500 TAB", "B2401", "08/2026", "30049099", "25.50", "18.20", "2.00", "12.00", "203.84" },
                new[] { "2", "4", "SUN", "1*60ML", "COUGH SYRUP", "CS-77", "11/2027", "30049011", "95.00", "70.00", "0.00", "5", "294.00" } })
            {
                y -= 14;
                double x = 20;
                foreach (string cell in row)
                {
                    page.AddText(cell, 8, new PdfPoint(x, y), font);
                    // Advances x by an estimated cell width of 5 points per character plus an
                    // 8-point gap. Cells on a line stay apart without any space character between
                    // them.
                    x += cell.Length * 5 + 8;
                }
            }
            File.WriteAllBytes(pdfPath, builder.Build());
            return pdfPath;
        }

        [Fact]
        public void Reads_header_and_product_rows_of_an_invoice_pdf()
        {
            string pdfPath = WriteInvoicePdf();
            try
            {
                Invoice invoice = new ExtractPDF().DoExtractText(pdfPath);

                Assert.Equal("SHREE MEDICAL AGENCIES", invoice.SellerName);
                Assert.Equal("12/4 MG Road Kochi", invoice.Address);
                Assert.Equal("9876543210", invoice.Phone);
                Assert.Equal("sales@shree.in", invoice.Email);
                Assert.Equal("A25-0042", invoice.InvoiceNumber);
                // The header date 05-03-2025 is read as day-month-year, giving 5 March.
                Assert.Equal(new DateTime(2025, 3, 5), invoice.InvoiceDate);
                Assert.Equal(2, invoice.Products.Count);
                var tablets = invoice.Products[0];
                // Cells map by position: quantity from the second cell, then name, batch, expiry,
                // HSN, MRP, cost and discount. The 12.00 GST cell gives Tax12, and the expiry
                // 08/2026 becomes the last day of that month, 31 August.
                Assert.Equal(("PARACETAMOL 500 TAB", "B2401", new DateTime(2026, 8, 31), "30049099", 10m, 25.50m, 18.20m, 2.00m, GSTTaxSlabEnum.Tax12),
                    (tablets.Name, tablets.BatchNumber, tablets.ExpiryDate, tablets.HSNCode, tablets.Quantity, tablets.MRP, tablets.CostPrice, tablets.Discount, tablets.GSTTaxSlab));
                // The second row's GST cell is 5 with no decimals and still gives Tax5.
                Assert.Equal(("COUGH SYRUP", 4m, GSTTaxSlabEnum.Tax5), (invoice.Products[1].Name, invoice.Products[1].Quantity, invoice.Products[1].GSTTaxSlab));
            }
            finally
            {
                File.Delete(pdfPath);
            }
        }
    }
}
