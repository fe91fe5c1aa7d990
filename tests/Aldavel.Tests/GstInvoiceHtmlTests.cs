using System.Xml;
using Aldavel.GenerateHtml;
using Aldavel.Model.ViewModelBase;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>An invoice page filled from the shipped template, as the print of an invoice does.</summary>
    public class GstInvoiceHtmlTests
    {
        [Fact]
        public void Invoice_from_the_template_has_a_row_per_product_and_drops_the_empty_tax_rows()
        {
            string template = Path.Combine(AppContext.BaseDirectory, "Templates", "InvoiceTemplates", "sample1", "invoice.html");
            string output = Path.Combine(Directory.CreateTempSubdirectory().FullName, "invoice.html");
            // The tax totals as the print writes them: amounts with the currency symbol.
            string Money(decimal amount) => new CommonLib.CommonFuncDI().ConvertNumberToCurrency(amount, CommonLib.CurrencyType.Rupees, 2);
            var model = new InvoiceModel
            {
                TransactionType = "Sale", BillWithGST = "Yes",
                StoreName = "Store & Sons", StoreGST = "27AAPFU0939F1ZV", InvoiceNumber = "INV-7", InvoiceDate = "10/03/2025",
                ClientName = "Buyer Traders", ClientGST = "", CGST = Money(45), SGST = Money(45), IGST = Money(0), CESS = Money(0), GrandTotal = "1090.00",
                Products = new List<Product>
                {
                    new Product { SNumber = "1", Name = "Rice", HSNCode = "1006", Quantity = "10", Unit = "KGS", UnitPrice = "50.00", Price = "500.00" },
                    new Product { SNumber = "2", Name = "Sugar", HSNCode = "1701", Quantity = "10", Unit = "KGS", UnitPrice = "50.00", Price = "500.00" },
                },
            };
            try
            {
                new InvoiceGenerator().GenerateInvoice(template, output, model);

                var page = new XmlDocument();
                page.Load(output);
                var rows = page.SelectNodes("//table[@name='products']/tbody/tr[td]");
                Assert.Equal(2, rows.Count);
                Assert.Equal(new[] { "1", "Rice", "1006", "10", "KGS", "50.00", "", "", "500.00" },
                    rows[0].SelectNodes("td").Cast<XmlNode>().Select(x => x.InnerText));
                Assert.Equal("Sugar", rows[1].SelectNodes("td")[1].InnerText);
                Assert.Contains("Store & Sons", page.SelectSingleNode("//h2").InnerText);
                string text = page.DocumentElement.InnerText;
                Assert.Contains("CGST", text);
                Assert.DoesNotContain("IGST", text);
                Assert.DoesNotContain("CESS", text);
                Assert.Single(page.SelectNodes("//p[starts-with(., 'GSTIN')]"));
                Assert.DoesNotContain("[", text);

                // A column marked hideable is dropped only when no product has a value in it.
                string marked = Path.Combine(Path.GetDirectoryName(output), "marked.html");
                File.WriteAllText(marked, File.ReadAllText(template).Replace("<th value=\"Discount\">", "<th value=\"Discount\" visibility=\"[HideDiscount]\">")
                    .Replace("<th value=\"GSTTaxSlab\">", "<th value=\"GSTTaxSlab\" visibility=\"[HideGSTTaxSlab]\">"));
                model.Products[1].Discount = "5";
                new InvoiceGenerator().GenerateInvoice(marked, output, model);
                page.Load(output);
                Assert.Equal(new[] { "2", "Sugar", "1701", "10", "KGS", "50.00", "5", "500.00" },
                    page.SelectNodes("//table[@name='products']/tbody/tr[td]")[1].SelectNodes("td").Cast<XmlNode>().Select(x => x.InnerText));

                // A Word template names each row's fields with "index", and the products fill its rows in turn.
                string word = Path.Combine(Path.GetDirectoryName(output), "invoice.xml");
                File.WriteAllText(word, "<document><row>SNumberindex Nameindex</row><row>SNumberindex Nameindex</row></document>");
                new InvoiceGenerator().GenerateInvoice(word, output, model);
                Assert.Contains("<row>1 Rice</row><row>2 Sugar</row>", File.ReadAllText(output));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(output), true);
            }
        }
    }
}
