using System.Text.RegularExpressions;
using Aldavel.ViewModel;
using BusinessLayer;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// The barcode screen's print: the label sheet of one product over the shipped 50x25 template.
    /// </summary>
    public class BarcodeLabelTests : LocalDatabaseTest
    {
        public BarcodeLabelTests() : base("Barcodes")
        {
        }

        [Fact]
        public void Each_label_of_the_sheet_shows_the_products_barcode_as_a_png()
        {
            var products = new ManageProducts();
            Assert.True(products.NewProduct(new ProductListEntity { Name = "Soap 100g", Code = "8901234567890", SellPriceA = 40, Unit = "PCS" }));
            // The search is by the part "Soap", and Single also asserts that this fresh database
            // holds only the one match.
            var product = products.GetProductByName("Soap", 0, 10, null).Single();
            // As EditBarcodeViewModel.Print sets the layout from the size chosen, "50x25".
            var barcode = new BarcodeEntity { ProductId = product.ProductId, Name = product.Name, MRP = "40", Size = "100g",
                LabelWidth = "50", PageWidth = "50", LabelHeight = "25", PageHeight = "25", NumberOfColumns = "1",
                PageTopMargin = "0", PageLeftMargin = "0", LabelRightMargin = "0", LabelBottomMargin = "0" };

            // GetHtml returns the path of the written page, not the HTML itself. The 4 is the
            // label count, checked against the four img tags below.
            string html = File.ReadAllText(new GenerateBarcodeHtml(new CommonFuncDI(), products).GetHtml("BarcodeTemplates", "50x25", barcode, 4));

            // The page size comes from the 50 and 25 set on the barcode above, in millimetres.
            Assert.Contains("size: 50mm 25mm", html);
            var sources = Regex.Matches(html, "<img src=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(4, sources.Count);
            foreach (string source in sources)
            {
                Assert.StartsWith("data:image/png;base64,", source);
                byte[] png = Convert.FromBase64String(source.Substring("data:image/png;base64,".Length));
                // Every PNG starts with the byte 0x89 followed by "PNG", so the first four bytes
                // show each label image really is a PNG.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            }
        }
    }
}
