/*
 * Writes a fixed set of screen settings into an XmlDocument and saves it to a path. SaveDynamicXml
 * is the only public entry point. It runs five private setters in a set order (partner, product,
 * transaction, then the two party payment screens) and calls Save only after all of them, so
 * nothing reaches disk if a setter throws. Each setter finds its element anywhere in the document
 * by XPath, appends a new one under the root when none exists, and then passes name and value
 * pairs to SetAttributeValue on the shared helper. Booleans are passed as their ToString text,
 * True or False.
 */
using CommonLib;
using System.Xml;

namespace Aldavel.ViewModel
{
    public class ImperialSetting
    {
        #region Dependency Injection
        /// <summary>
        /// Helper that performs every attribute write and the company setting step. It is created
        /// in the constructor rather than passed in, so each instance builds its own CommonFuncDI.
        /// </summary>
        ICommonFuncDI _commonFuncDI;
        #endregion

        #region Constructor
        public ImperialSetting()
        {
            _commonFuncDI = new CommonFuncDI();
        }
        #endregion
        #region Save Setting

        /// <summary>
        /// xdDoc must already have a root element, because missing screen nodes are appended to
        /// DocumentElement. companyId may be null, which skips only the company setting step. The
        /// document is saved to xmlPath once, after all five setters.
        /// </summary>
        public void SaveDynamicXml(string xmlPath, XmlDocument xdDoc, string companyId)
        {
            SetPartnerEditForDynamic(xdDoc, companyId);
            SetProductEditForDynamic(xdDoc);
            SetTransactionEditForDynamic(xdDoc);
            SetPartyPaymentInEditForDynamic(xdDoc);
            SetPartyPaymentOutEditForDynamic(xdDoc);
            xdDoc.Save(xmlPath);
        }

        private void SetPartyPaymentInEditForDynamic(XmlDocument xdDoc)
        {
            // The // query matches the first PartyPaymentEdit element at any depth, so an existing
            // node nested below the root is reused instead of a second one being added.
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartyPaymentEdit");
            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartyPaymentEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", true.ToString());
            // Uses the same ShowAccountType name as the line above, but with a fourth argument of
            // value. This call carries the default account type text from AccountType.GST, while
            // the previous one carries the True flag.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", AccountType.GST.ToString(), "value");
        }

        private void SetPartyPaymentOutEditForDynamic(XmlDocument xdDoc)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartyPaymentOutEdit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartyPaymentOutEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", AccountType.GST.ToString(), "value");
        }

        private void SetTransactionEditForDynamic(XmlDocument xdDoc)
        {
            // The element name queried here is the same literal that is created below, so a node
            // this method adds is found again on the next run.
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//Transactiondit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("Transactiondit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowFree", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMRP", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAdCess", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowNetRate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAmount", false.ToString());
            // Only the three amount columns with 5, 12 and 18 in their names are switched on.
            // ShowAmount, ShowNetRate, ShowDiscount and the other columns above are all written as
            // False.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAmount5", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAmount12", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAmount18", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowSrNumber", true.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPlaceOfSupplyVisible", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowOrderDate", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowDateOfSupply", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowTransporter", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowShippedToName", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowShippedToAddress", true.ToString());

            // These four calls use the fourth argument to set something other than a show flag:
            // header captions for Name, Quantity and Rate, and an IsReadOnly value of False for
            // Name.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Name", "Description of Goods", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Name", false.ToString(), "IsReadOnly");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Quantity", "Qty Pcs", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Rate", "RATE PCS.", "headerText");
        }

        private void SetProductEditForDynamic(XmlDocument xdDoc)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//ProductEdit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("ProductEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowWholeSellPriceA", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowCostPrice", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMRP", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowGSTTaxSlabField", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowCompanyName", false.ToString());

        }

        private void SetPartnerEditForDynamic(XmlDocument xdDoc, string companyId)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartnerEdit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartnerEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            // The company setting step is skipped only on null; an empty string is still passed
            // through to SetCompnaySetting.
            if (companyId != null)
            {
                _commonFuncDI.SetCompnaySetting(xdDoc, companyId);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowLicenseNumber", false.ToString());
        }
        #endregion
    }
}
