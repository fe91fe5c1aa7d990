/*
 * Writes medical screen settings into an XmlDocument through an injected helper. SaveSetting first
 * runs the partner and product setters. It then calls SetTransactionEditForMedical once per
 * transaction type, with node names from GetNodeName called with false. Next come the two party
 * payment setters, and finally SetTransactionsForOther for eight types, with node names from
 * GetNodeName called with true. Every setter follows one pattern: find the element anywhere by
 * XPath, append a new one under the root if it is absent, then pass name and value pairs to
 * SetAttributeValue. Saving happens inside SetTransactionEditForMedical, which writes the whole
 * document to xmlPath on each call.
 */
using CommonLib;
using System;
using System.Xml;

namespace Aldavel.ViewModel
{
    internal class MedicalSetting
    {
        #region Dependency Injection
        /// <summary>
        /// Supplied by the caller through the constructor. All attribute writes, node names and
        /// template folder names go through it.
        /// </summary>
        ICommonFuncDI _commonFuncDI;
        #endregion

        #region Constructor
        public MedicalSetting(ICommonFuncDI commonFuncDI)
        {
            _commonFuncDI = commonFuncDI;
        }
        #endregion
        #region Save Setting

        /// <summary>
        /// xdDoc needs a root element, because setters append missing nodes to DocumentElement. The
        /// steps run in a fixed order on the same in-memory document, so later steps find nodes
        /// that earlier ones created.
        /// </summary>
        public void SaveSetting(string xmlPath, XmlDocument xdDoc, string companyId)
        {
            SetPartnerEditForMedical(xdDoc, companyId);
            SetProductEditForMedical(xdDoc);

            String transactionNodeName;

            //for Sales
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.Sale, false);
            // GetNodeName is asked with false here, while SetTransactionsForOther asks with true,
            // so the two groups take their element names from different calls for the same
            // transaction type.
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for Purchase
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.Purchase, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for SalesReturn
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.SaleReturn, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for PurchaseReturn
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.PurchaseReturn, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for Orders
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.PurchaseOrder, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for Challan
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.DeliveryChallan, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for DebitChallan
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.DebitNote, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for Challan
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.DeliveryChallan, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            //for CreditChallan
            transactionNodeName = _commonFuncDI.GetNodeName(TransactionType.CreditNote, false);
            SetTransactionEditForMedical(xmlPath, xdDoc, transactionNodeName);

            SetPartyPaymentInEditForMedical(xdDoc);
            SetPartyPaymentOutEditForMedical(xdDoc);
            // Through IsTotalPriceRequired, Sale, Purchase and DebitNote get ShowTotalPrice True
            // in this run. Quotation, BillOfMaterial, WorkOrderEntry, PurchaseOrder and CreditNote
            // get False.
            SetTransactionsForOther(xdDoc, TransactionType.Sale);
            SetTransactionsForOther(xdDoc, TransactionType.Purchase);
            SetTransactionsForOther(xdDoc, TransactionType.Quotation);
            SetTransactionsForOther(xdDoc, TransactionType.BillOfMaterial);
            SetTransactionsForOther(xdDoc, TransactionType.WorkOrderEntry);
            SetTransactionsForOther(xdDoc, TransactionType.DebitNote);
            SetTransactionsForOther(xdDoc, TransactionType.PurchaseOrder);
            SetTransactionsForOther(xdDoc, TransactionType.CreditNote);
        }

        private void SetTransactionsForOther(XmlDocument xdDoc, TransactionType transactionType)
        {
            // The node name comes from GetNodeName with true, not the false form used for the
            // SetTransactionEditForMedical calls.
            string nodeName = _commonFuncDI.GetNodeName(transactionType, true);

            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//" + nodeName);

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement(nodeName);
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }
            bool totalPriceShow = IsTotalPriceRequired(transactionType);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowTotalPrice", totalPriceShow.ToString());
            // The fourth argument of value makes this a value entry rather than a show flag. It is
            // True for every type passed in, unlike ShowTotalPrice above.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "MergeAllInvoicesInGSTReport", true.ToString(), "value");
        }

        /// <summary>
        /// Returns true for six types: Sale, SaleReturn, Purchase, PurchaseReturn, DeliveryChallan
        /// and DebitNote. Any other type, for example Quotation or CreditNote, falls through to
        /// false.
        /// </summary>
        private bool IsTotalPriceRequired(TransactionType transactionType)
        {
            if (transactionType == TransactionType.Sale ||
               transactionType == TransactionType.PurchaseReturn ||
               transactionType == TransactionType.Purchase ||
               transactionType == TransactionType.DeliveryChallan ||
               transactionType == TransactionType.DebitNote ||
               transactionType == TransactionType.SaleReturn)
            {
                return true;
            }
            return false;
        }

        private void SetPartyPaymentInEditForMedical(XmlDocument xdDoc)
        {
            // The // query takes the first PartyPaymentEdit anywhere in the document, so an
            // existing nested element is reused rather than duplicated.
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartyPaymentEdit");
            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartyPaymentEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            // The account type flag is written as False here, while the next call still sets its
            // default value to GST through the value argument.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", AccountType.GST.ToString(), "value");
        }

        private void SetPartyPaymentOutEditForMedical(XmlDocument xdDoc)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartyPaymentOutEdit");
            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartyPaymentOutEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowAccountType", AccountType.GST.ToString(), "value");
        }
        /// <summary>
        /// nodeName comes from SaveSetting. It is used both in the XPath query and as the name of a
        /// created element, so it must be a valid XML name. xmlPath is used only for the save at
        /// the end.
        /// </summary>
        private void SetTransactionEditForMedical(string xmlPath, XmlDocument xdDoc, string nodeName)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//" + nodeName);

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement(nodeName);
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowExpiryDate", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowBatchNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPacking", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowFree", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMRP", true.ToString());


            // The attribute name here is the template folder name for Sale, not for nodeName's own
            // type, and the next pair does the same for Purchase. Every transaction node processed
            // here therefore gets both entries set to Medical-2.
            string printtemplateName = _commonFuncDI.GetTemplateFolderName(TransactionType.Sale);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical-2", "value");

            printtemplateName = _commonFuncDI.GetTemplateFolderName(TransactionType.Purchase);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical-2", "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowComponentsOf", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowUnitOfManufacture", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "EWayBill", true.ToString());
            // Sets IsReadOnly for Name to False through the fourth argument.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Name", false.ToString(), "IsReadOnly");

            // ShowPaymentType gets two entries, told apart by the fourth argument: visibility True
            // and a default value of Cash.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPaymentType", true.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPaymentType", InvoiceType.Cash.ToString(), "value");

            // Writes the whole document to xmlPath on every call. SaveSetting makes nine calls to
            // this method, so the file is written nine times in one run.
            xdDoc.Save(xmlPath);
        }

        private void SetTransacionEditWithoutRateForOther(XmlDocument xdDoc, TransactionType transactionType)
        {
            // Uses transactionType.ToString() directly as the node name instead of GetNodeName, so
            // the element is named after the enum member, for example BillOfMaterial.
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//" + transactionType.ToString());

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement(transactionType.ToString());
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowExpiryDate", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowBatchNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPacking", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowFree", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMRP", true.ToString());

            // The shared part sets the Sale and Purchase template entries to Medical. The branch
            // below adds one more entry for the template folder of transactionType itself.
            string printtemplateName = _commonFuncDI.GetTemplateFolderName(TransactionType.Sale);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical", "value");

            printtemplateName = _commonFuncDI.GetTemplateFolderName(TransactionType.Purchase);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical", "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowComponentsOf", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowUnitOfManufacture", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "EWayBill", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "Name", false.ToString(), "IsReadOnly");

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPaymentType", true.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPaymentType", InvoiceType.Cash.ToString(), "value");
            // BillOfMaterial turns ShowPartyName off and turns ShowComponentsOf and
            // ShowUnitOfManufacture on; every other type gets the opposite. These calls come after
            // the shared ones above, which already wrote ShowComponentsOf and
            // ShowUnitOfManufacture as False.
            if (transactionType == TransactionType.BillOfMaterial)
            {
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPartyName", false.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowComponentsOf", true.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowUnitOfManufacture", true.ToString());
                printtemplateName = _commonFuncDI.GetTemplateFolderName(transactionType);
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical", "value");
            }
            else
            {
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPartyName", true.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowComponentsOf", false.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowUnitOfManufacture", false.ToString());
                printtemplateName = _commonFuncDI.GetTemplateFolderName(transactionType);
                _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, printtemplateName, "Medical", "value");
            }
        }

        private void SetProductEditForMedical(XmlDocument xdDoc)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//ProductEdit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("ProductEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowExpiryDate", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMFGDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowBatchNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowWholeSellPriceA", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowCostPrice", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowMRP", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowGSTTaxSlabField", true.ToString());
            // The default tax slab is passed as the text of GSTTaxSlabEnum.Tax12, using the value
            // argument.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "DefaultTaxSlab", GSTTaxSlabEnum.Tax12.ToString(), "value");
            // ShowProductType and ShowOpeningStock are each written twice: here with the
            // visibility argument, and again below with the three-argument form, both as False.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowProductType", false.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowOpeningStock", false.ToString(), "visibility");

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowProductType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowOpeningStock", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowWithOrWithoutTax", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowPurchaseWithOrWithoutTax", false.ToString());
        }

        private void SetPartnerEditForMedical(XmlDocument xdDoc, string companyId)
        {
            XmlNode nodeEditWindow = xdDoc.SelectSingleNode("//PartnerEdit");

            if (nodeEditWindow == null)
            {
                nodeEditWindow = xdDoc.CreateElement("PartnerEdit");
                xdDoc.DocumentElement.AppendChild(nodeEditWindow);
            }

            // The company setting is written only when companyId is not null, and it runs before
            // ShowLicenseNumber is set to True.
            if (companyId != null)
            {
                _commonFuncDI.SetCompnaySetting(xdDoc, companyId);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeEditWindow, "ShowLicenseNumber", true.ToString());
        }
        #endregion
    }
}
