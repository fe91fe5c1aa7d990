/*
 * Prints two HTML pages to PDF, one through each converter, then reads the words back with PdfPig
 * to check that the text reached each PDF.
 */
using Html2Pdf;
using UglyToad.PdfPig;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>Printing a bill or report page to PDF, by both converters the screens call.</summary>
    public class HtmlToPdfTests
    {
        [Fact]
        public void Both_converters_print_the_page_text_to_a_pdf()
        {
            string folder = Directory.CreateTempSubdirectory("htmltopdf").FullName;
            try
            {
                // GeneratePdf gets its markup with StrTag/EndTag in place of the angle brackets.
                string taggedHtml = Path.Combine(folder, "expense.html");
                File.WriteAllText(taggedHtml, "StrTaghtmlEndTagStrTagbodyEndTagStrTagh1EndTagExpense Report MarchStrTag/h1EndTagStrTag/bodyEndTagStrTag/htmlEndTag");
                string expensePdf = Path.Combine(folder, "expense.pdf");
                new GeneratePdf().GenerateToPdf(taggedHtml, expensePdf);

                string html = Path.Combine(folder, "invoice.html");
                File.WriteAllText(html, "<html><body><h1>Tax Invoice A25-0042</h1><p>Paracetamol 10 Strip</p></body></html>");
                string invoicePdf = Path.Combine(folder, "invoice.pdf");
                // ConvertHtmlToPDF reports success as a bool. GenerateToPdf returns nothing, so
                // its result is judged only by the text in its PDF.
                Assert.True(new HtmlToPDFUsingChromeHeadLess().ConvertHtmlToPDF(html, invoicePdf));

                Assert.Contains("Expense Report March", PdfText(expensePdf));
                string invoiceText = PdfText(invoicePdf);
                Assert.Contains("Tax Invoice A25-0042", invoiceText);
                Assert.Contains("Paracetamol 10 Strip", invoiceText);
            }
            finally
            {
                // This runs even when an assertion fails, removing both HTML inputs and both PDFs.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Joins every word of every page with single spaces, so a phrase that PdfPig splits into
        /// separate words still matches Contains.
        /// </summary>
        private static string PdfText(string pdfPath)
        {
            using var document = PdfDocument.Open(pdfPath);
            return string.Join(" ", document.GetPages().SelectMany(page => page.GetWords()).Select(word => word.Text));
        }
    }
}
