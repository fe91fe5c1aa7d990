using System.Xml;
using Common;
using CommonLib;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The shared rules of CommonFunc that billing rests on.</summary>
    public class CommonFuncTests
    {
        [Fact]
        public void Next_receipt_number_follows_the_prefixed_number()
        {
            // The number keeps its zero padding, so 0007 becomes 0008.
            Assert.Equal(CommonInfo.INVOICE_PREFIX + "0008", CommonFunc.IncreamentReceiptNumberForSale(CommonInfo.INVOICE_PREFIX + "0007", true));
            // With no last number, the series starts at 0001.
            Assert.Equal(CommonInfo.BILL_PREFIX + "0001", CommonFunc.IncreamentReceiptNumberForPurchase(null));
        }

        [Fact]
        public void Next_receipt_number_restarts_in_a_new_financial_year()
        {
            // A number carrying last year's short financial year restarts at 0001 under the
            // current prefix.
            string lastYearNumber = "A" + CommonFunc.ToFinancialYearShort(DateTime.Now.AddYears(-1)) + "0012";
            Assert.Equal(CommonInfo.INVOICE_PREFIX + "0001", CommonFunc.IncreamentReceiptNumberForSale(lastYearNumber, true));
            // The financial year runs from 1 April to 31 March: 31 March 2025 is still in 24-25,
            // and 1 April 2025 starts 25-26.
            Assert.Equal("24-25", CommonFunc.ToFinancialYearShort(new DateTime(2025, 3, 31)));
            Assert.Equal("25-26", CommonFunc.ToFinancialYearShort(new DateTime(2025, 4, 1)));
        }

        [Fact]
        public void Next_receipt_number_uses_the_prefix_and_padding_set_for_the_store()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // SystemFilePath and StoreType are static. They are restored in finally so other tests
            // do not read this temporary settings file.
            string oldFolder = CommonInfo.SystemFilePath, oldStoreType = CommonInfo.StoreType;
            try
            {
                CommonInfo.SystemFilePath = folder;
                CommonInfo.StoreType = "Other Store";
                var commonFuncDI = new CommonFuncDI();
                var document = new XmlDocument();
                document.LoadXml("<Document></Document>");
                var node = document.DocumentElement.AppendChild(document.CreateElement(commonFuncDI.GetNodeName(TransactionType.Quotation, false)));
                commonFuncDI.SetAttributeValue(document, node, "ShowReceiptNumber", "QT/", "invoicePrefix");
                commonFuncDI.SetAttributeValue(document, node, "ShowReceiptNumber", "3", "invoiceNumberPadding");
                // The settings file is named by store type inside SystemFilePath, which is where
                // the prefix and padding are read from.
                document.Save(Path.Combine(folder, commonFuncDI.GetSettingFileName(CommonInfo.StoreType)));

                // With padding 3, 041 becomes 042 under the prefix "QT/".
                Assert.Equal("QT/042", CommonFunc.IncreamentReceiptNumber(TransactionType.Quotation, "QT/041"));
                Assert.Equal("QT/", CommonFunc.GetPrefix(TransactionType.Quotation));
            }
            finally
            {
                CommonInfo.SystemFilePath = oldFolder;
                CommonInfo.StoreType = oldStoreType;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GST_per_item_with_tax_included_and_excluded()
        {
            // Tax included: 118 holds a base of 100 plus 18 of GST at 18%.
            Assert.Equal(18m, CommonFunc.GetGSTPerItem(118m, true, 1, GSTTaxSlabEnum.Tax18, 0, DiscountTypeEnum.Percentage, true));
            // Tax excluded: 100 × 2 items × 18% = 36.
            Assert.Equal(36m, CommonFunc.GetGSTPerItem(100m, false, 2, GSTTaxSlabEnum.Tax18, 0, DiscountTypeEnum.Percentage, true));
            Assert.Equal(0m, CommonFunc.GetGSTPerItem(100m, false, 2, GSTTaxSlabEnum.NoTax, 0, DiscountTypeEnum.Percentage, true));
        }

        [Fact]
        public void GST_per_item_is_on_the_amount_after_discount()
        {
            // 500 × 2 = 1000; taking 10% off leaves 900; 18% of 900 = 162.
            Assert.Equal(162m, CommonFunc.GetGSTPerItem(500m, false, 2, GSTTaxSlabEnum.Tax18, 10, DiscountTypeEnum.Percentage, true));
            // 590 × 2 = 1180; less the amount 118 leaves 1062, which holds a base of 900 plus 162
            // of GST. The amount comes off the line, not each item.
            Assert.Equal(162m, CommonFunc.GetGSTPerItem(590m, true, 2, GSTTaxSlabEnum.Tax18, 118, DiscountTypeEnum.Amount, true));
        }

        [Fact]
        public void State_code_and_name_map_both_ways()
        {
            Assert.Equal("27", CommonFunc.GetStateCodeByName("Maharashtra"));
            Assert.Equal("Delhi", CommonFunc.GetStateNameByValue("07"));
            // State codes are two-digit strings, so "7" without its leading zero finds no state.
            Assert.Null(CommonFunc.GetStateNameByValue("7"));
            Assert.Equal("Kerala", CommonFunc.GetStateNameByValue(CommonFunc.GetAllStates()["Kerala"]));
        }

        [Fact]
        public void Enum_description_falls_back_to_the_member_name()
        {
            Assert.Equal("Sale Return", TransactionType.SaleReturn.GetEnumDescription());
            // Tax5 has the description "5", while Custom falls back to its member name.
            Assert.Equal("5", CommonFunc.GetEnumDescription(GSTTaxSlabEnum.Tax5));
            Assert.Equal("Custom", CommonFunc.GetEnumDescription(TransactionStatus.Custom));
        }
    }
}
