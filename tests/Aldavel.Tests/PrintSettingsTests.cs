using System.Xml;
using CommonLib;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// The print template a settings screen chooses (SampleBillSelectorViewModel, SettingPrintViewModel)
    /// is stored and read back under the names the invoice screen uses, and names a template that ships.
    /// </summary>
    public class PrintSettingsTests
    {
        [Fact]
        public void Template_chosen_for_a_sale_is_read_back_and_ships()
        {
            var commonFuncDI = new CommonFuncDI();
            var document = new XmlDocument();
            document.LoadXml("<Document></Document>");
            var node = document.DocumentElement.AppendChild(document.CreateElement(commonFuncDI.GetNodeName(TransactionType.Sale, false)));
            commonFuncDI.SetAttributeValue(document, node, commonFuncDI.GetTemplateFolderName(TransactionType.Sale, false), "sample1", "value");

            string folder = commonFuncDI.GetTemplateFolderName(TransactionType.Sale);
            string chosen = commonFuncDI.ReadeAttrAsStr(document.SelectSingleNode("//" + commonFuncDI.GetNodeName(TransactionType.Sale)), folder, "value", "Other-2");

            Assert.Equal("sample1", chosen);
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Templates", folder, chosen, "invoice.html")));
            Assert.True(Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Templates", commonFuncDI.GetTemplateFolderName(TransactionType.Sale, true))));
        }
    }
}
