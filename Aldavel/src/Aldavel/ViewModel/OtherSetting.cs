/*
 * Writes a fixed set of display defaults for the "Other" software profile into an XML settings
 * document, then saves it to disk. SaveOtherXml is the only public method, and it calls the
 * private helpers in a fixed order. Each helper finds an element by name anywhere in the document
 * with a "//" XPath query, or appends a new one under the root if none exists. It then records
 * flags and values on that element through the shared _commonFuncDI helper. All helpers edit the
 * caller's XmlDocument in place, nothing reaches the file until the final Save, and the document
 * must already have a root element.
 */
using CommonLib;
using System.Xml;

namespace Aldavel.ViewModel
{
    /// <summary>
    /// The only instance state is the helper field, so one instance can run SaveOtherXml on several
    /// documents in turn.
    /// </summary>
    public class OtherSetting
    {
        /// <summary>
        /// Assigned once in the constructor. Every helper uses it for attribute writes, and some
        /// also use it for node names and template folder names.
        /// </summary>
        private ICommonFuncDI _commonFuncDI;
        public OtherSetting()
        {
            // A concrete CommonFuncDI is built here rather than passed in, so every OtherSetting
            // owns its own helper instance.
            _commonFuncDI = new CommonFuncDI();
        }

        #region Other Software
        /// <summary>
        /// Ensures a PartnerEdit element exists and writes three flags to it as "False", since
        /// bool.ToString gives the capitalised "True"/"False". When companyId is null the company
        /// step is skipped, so callers without a company still get the partner flags.
        /// </summary>
        private void SetPartnerEditForOther(XmlDocument xdDoc, string? companyId)
        {
            // The "//" query matches PartnerEdit at any depth, and SelectSingleNode returns only
            // the first match in document order. A nested element with this name would therefore
            // be edited instead of a new one being added under the root.
            XmlNode nodePartnerEdit = xdDoc.SelectSingleNode("//PartnerEdit");
            if (nodePartnerEdit == null)
            {
                nodePartnerEdit = xdDoc.CreateElement("PartnerEdit");
                // CreateElement only makes a detached node, and appending it to DocumentElement
                // places it as the last child of the root. If the document has no root element,
                // DocumentElement is null and this line throws.
                xdDoc.DocumentElement.AppendChild(nodePartnerEdit);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartnerEdit, "ShowLicenseNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartnerEdit, "ShowDateOfAnniversary", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartnerEdit, "ShowDateOfBirth", false.ToString());
            // companyId is nullable, and this check keeps SetCompnaySetting from ever receiving
            // null.
            if (companyId != null)
            {
                // The document and the company id are handed on together; what happens with the id
                // is decided inside _commonFuncDI.
                _commonFuncDI.SetCompnaySetting(xdDoc, companyId);
            }
        }
        /// <summary>
        /// Applies every default group to xdDoc and then saves it to xmlPath. The document is
        /// changed in place, so if a helper throws, the caller's xdDoc keeps the edits made so far
        /// while the file on disk is left as it was. Running it again on the same document finds
        /// the elements created by the first run rather than appending new ones.
        /// </summary>
        public void SaveOtherXml(string xmlPath, XmlDocument xdDoc, string? companyId)
        {
            //opening balances
            SetPartnerEditForOther(xdDoc, companyId);
            // Product defaults go to the ProductEdit element and do not depend on companyId.
            SetProdutEditForOther(xdDoc);

            //base invoices
            string salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.Sale, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.Purchase, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.PurchaseOrder, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.Quotation, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.PerformaInvoice, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.SaleOrder, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.PurchaseReturn, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.SaleOrder, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            salesTransactionEditNodeName = _commonFuncDI.GetNodeName(TransactionType.DeliveryChallan, false);
            SetTransacionEditForOther(xdDoc, salesTransactionEditNodeName);

            //other invoices
            SetTransacionEditWithoutRateForOther(xdDoc, TransactionType.WorkOrderEntry);
            // Like the WorkOrderEntry call above, these use the enum member name itself as the
            // element name. For example, TransactionType.DeliveryChallan looks up
            // "//DeliveryChallan" rather than a name from GetNodeName.
            SetTransacionEditWithoutRateForOther(xdDoc, TransactionType.DeliveryChallan);
            // BillOfMaterial takes the branch in SetTransacionEditWithoutRateForOther that hides
            // the party name and shows the component fields.
            SetTransacionEditWithoutRateForOther(xdDoc, TransactionType.BillOfMaterial);


            //sales
            SetTransactionsForOther(xdDoc, TransactionType.Sale);
            // Each call resolves the list-level node with GetNodeName(..., true) and sets
            // ShowTotalPrice from IsTotalPriceRequired. Sale above and Purchase and PurchaseReturn
            // here give "True"; WorkOrderEntry, BillOfMaterial, DeliveryChallan and
            // PerformaInvoice give "False".
            SetTransactionsForOther(xdDoc, TransactionType.Purchase);
            SetTransactionsForOther(xdDoc, TransactionType.WorkOrderEntry);
            SetTransactionsForOther(xdDoc, TransactionType.BillOfMaterial);

            SetTransactionsForOther(xdDoc, TransactionType.DeliveryChallan);
            SetTransactionsForOther(xdDoc, TransactionType.PurchaseReturn);
            SetTransactionsForOther(xdDoc, TransactionType.PerformaInvoice);
            SetTransactionsForOther(xdDoc, TransactionType.DeliveryChallan);

            // The receipt and payment screens get matching defaults, kept on separate
            // PartyPaymentEdit and PartyPaymentOutEdit elements.
            SetPartyPaymentInEditForOther(xdDoc);
            SetPartyPaymentOutEditForOther(xdDoc);

            // Save writes the whole document to xmlPath, replacing any file already there. It is
            // the only step that touches disk, and IO errors from it propagate to the caller.
            xdDoc.Save(xmlPath);
        }


        #region set value
        /// <summary>
        /// Ensures the element named by GetNodeName(transactionType, true) exists and writes two
        /// entries. ShowTotalPrice comes from IsTotalPriceRequired, and MergeAllInvoicesInGSTReport
        /// is written as "True" with the fourth argument "value".
        /// </summary>
        private void SetTransactionsForOther(XmlDocument xdDoc, TransactionType transactionType)
        {
            string transactionNodeName_sales = _commonFuncDI.GetNodeName(transactionType, true);
            // The XPath is built by string concatenation and the same name goes to CreateElement
            // below, so the name from GetNodeName has to be a valid XML element name or one of
            // these two calls throws.
            XmlNode nodeTransactionsNode = xdDoc.SelectSingleNode("//" + transactionNodeName_sales);
            if (nodeTransactionsNode == null)
            {
                nodeTransactionsNode = xdDoc.CreateElement(transactionNodeName_sales);
                xdDoc.DocumentElement.AppendChild(nodeTransactionsNode);
            }

            // For TransactionType.Sale this is true and the stored text becomes "True"; for
            // DeliveryChallan it is false, giving "False".
            bool isTotalPriceRequired = IsTotalPriceRequired(transactionType);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionsNode, "ShowTotalPrice", isTotalPriceRequired.ToString());

            //set the defaults
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionsNode, "MergeAllInvoicesInGSTReport", true.ToString(), "value");
        }

        /// <summary>
        /// Returns true only for the six listed types (Sale, SaleReturn, Purchase, SaleOrder,
        /// PurchaseReturn and PurchaseOrder). Every other TransactionType returns false, including
        /// any member added to the enum later.
        /// </summary>
        private bool IsTotalPriceRequired(TransactionType transactionType)
        {
            if (transactionType == TransactionType.Sale || transactionType == TransactionType.SaleReturn || transactionType == TransactionType.Purchase
                || transactionType == TransactionType.SaleOrder || transactionType == TransactionType.PurchaseReturn || transactionType == TransactionType.PurchaseOrder)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ensures a PartyPaymentEdit element exists and writes fixed receipt-screen defaults.
        /// Several keys are written in two forms: a three-argument call with a flag, and a
        /// four-argument call whose last argument is "value" or "visibility". For example,
        /// ShowPaymentType gets "True" and then PaymentType.Cash as its "value".
        /// </summary>
        private void SetPartyPaymentInEditForOther(XmlDocument xdDoc)
        {
            XmlNode nodePartyPaymentEdit = xdDoc.SelectSingleNode("//PartyPaymentEdit");
            if (nodePartyPaymentEdit == null)
            {
                nodePartyPaymentEdit = xdDoc.CreateElement("PartyPaymentEdit");
                xdDoc.DocumentElement.AppendChild(nodePartyPaymentEdit);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowAccountType", false.ToString());
            // AccountType.GST.ToString() stores the enum member name "GST", so renaming that
            // member changes the text written to the file.
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowAccountType", AccountType.GST.ToString(), "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowReceiptNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowDescriptionText", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowPaymentType", true.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowPurchaseInvoiceNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowTransaction", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowAccountType", AccountType.GST.ToString(), "value");

            // ShowReferenceInvoiceNumber is written only through the four-argument form, with
            // "False" under "visibility" and the literal "Both" under "value".
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowReferenceInvoiceNumber", false.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowReferenceInvoiceNumber", "Both", "value");
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentEdit, "ShowPaymentType", PaymentType.Cash.ToString(), "value");
        }
        /// <summary>
        /// Writes the same keys and values as SetPartyPaymentInEditForOther, but on a
        /// PartyPaymentOutEdit element. Changing a default in only one of the two methods makes the
        /// two elements differ.
        /// </summary>
        private void SetPartyPaymentOutEditForOther(XmlDocument xdDoc)
        {
            XmlNode nodePartyPaymentOutEdit = xdDoc.SelectSingleNode("//PartyPaymentOutEdit");
            if (nodePartyPaymentOutEdit == null)
            {
                nodePartyPaymentOutEdit = xdDoc.CreateElement("PartyPaymentOutEdit");
                xdDoc.DocumentElement.AppendChild(nodePartyPaymentOutEdit);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowAccountType", AccountType.GST.ToString(), "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowReceiptNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowDescriptionText", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowPaymentType", true.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowPurchaseInvoiceNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowTransaction", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowAccountType", AccountType.GST.ToString(), "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowReferenceInvoiceNumber", false.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowReferenceInvoiceNumber", "Both", "value");
            _commonFuncDI.SetAttributeValue(xdDoc, nodePartyPaymentOutEdit, "ShowPaymentType", PaymentType.Cash.ToString(), "value");
        }

        /// <summary>
        /// Ensures the element named nodeName exists and applies the invoice-screen defaults used
        /// by SaveOtherXml's nine calls. Amount, MRP, serial number, footer, party name, payment
        /// type and Rate visibility are turned on. Batch, expiry, packing, free quantity, discount,
        /// the three per-slab amounts, shipping, cess, insurance and EWayBill entries are turned
        /// off.
        /// </summary>
        private void SetTransacionEditForOther(XmlDocument xdDoc, string nodeName)
        {
            // nodeName comes from GetNodeName(..., false) and is placed into the XPath without
            // escaping.
            XmlNode nodeTransactionEdit = xdDoc.SelectSingleNode("//" + nodeName);
            if (nodeTransactionEdit == null)
            {
                nodeTransactionEdit = xdDoc.CreateElement(nodeName);
                xdDoc.DocumentElement.AppendChild(nodeTransactionEdit);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFree", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowMRP", true.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFree", false.ToString());
            // Both the sale and the purchase template-folder entries are set to "Other-2" on every
            // element this method touches, whichever transaction type nodeName belongs to. The
            // folder name returned by GetTemplateFolderName is passed in the key position, with
            // "Other-2" under "value".
            String templateFolderSales = _commonFuncDI.GetTemplateFolderName(TransactionType.Sale, false);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, templateFolderSales, "Other-2", "value");

            String templateFolderPurchase = _commonFuncDI.GetTemplateFolderName(TransactionType.Purchase, false);
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, templateFolderPurchase, "Other-2", "value");

            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount5", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount12", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount18", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowSrNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPlaceOfSupplyVisible", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowOrderDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowDateOfSupply", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowTransporter", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowShippedToName", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowShippedToAddress", false.ToString());
            // Column settings use the four-argument form. Name and Quantity get their own text as
            // "headerText", Name is marked not read-only, and Rate stays visible here, whereas
            // SetTransacionEditWithoutRateForOther writes Rate as "False".
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Name", "Name", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Name", false.ToString(), "IsReadOnly");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Quantity", "Quantity", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Rate", "Rate", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Rate", true.ToString(), "visibility");
            // These two pass the lowercase literal "false", while false.ToString() elsewhere
            // yields "False", so their stored text differs in case from the other flags.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowCess1", "false");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowCess2", "false");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowTotalDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowInsurance", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPriceCategory", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowReceiptNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFooter", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowComponentsOf", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowUnitOfManufacture", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPartyName", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPaymentType", true.ToString());
            // InvoiceType.Credit.ToString() stores "Credit" as the payment-type value here,
            // whereas the payment screens store PaymentType.Cash.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPaymentType", InvoiceType.Credit.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowComponentsOf", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowUnitOfManufacture", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "EWayBill", false.ToString());
        }

        /// <summary>
        /// Applies defaults for the document types that carry no pricing. Amount, MRP, the GST
        /// columns, footer, phone, state and EWayBill are off, Unit is on and Rate is "False". The
        /// branch at the end separates BillOfMaterial from the other types.
        /// </summary>
        private void SetTransacionEditWithoutRateForOther(XmlDocument xdDoc, TransactionType transactionType)
        {
            // Enum ToString returns the member name, so BillOfMaterial looks up
            // "//BillOfMaterial". If that name matches an element another helper already wrote,
            // the first match in document order is the one changed.
            XmlNode nodeTransactionEdit = xdDoc.SelectSingleNode("//" + transactionType.ToString());
            if (nodeTransactionEdit == null)
            {
                nodeTransactionEdit = xdDoc.CreateElement(transactionType.ToString());
                xdDoc.DocumentElement.AppendChild(nodeTransactionEdit);
            }
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFree", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowMRP", false.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFree", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Unit", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Rate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowGstPerItem", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowGstTaxSlabColumn", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowGsttext", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount5", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount12", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowAmount18", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowSrNumber", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPlaceOfSupplyVisible", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowOrderDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowDateOfSupply", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowTransporter", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowShippedToName", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowShippedToAddress", false.ToString());
            // The header texts match SetTransacionEditForOther, including Rate's "headerText",
            // even though Rate itself is written as "False" above.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Name", "Name", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Name", false.ToString(), "IsReadOnly");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Quantity", "Quantity", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "Rate", "Rate", "headerText");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowCess1", "false");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowCess2", "false");
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowTotalDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowInsurance", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPriceCategory", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowReceiptNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowFooter", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPhoneNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowGsttext", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowState", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "EWayBill", false.ToString());
            // For BillOfMaterial the party name is hidden and the components and
            // unit-of-manufacture fields are shown; every other type gets the opposite three
            // flags. Both branches then set the type's own template folder to "Other-2".
            if (transactionType == TransactionType.BillOfMaterial)
            {
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPartyName", false.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowComponentsOf", true.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowUnitOfManufacture", true.ToString());
                String templateFolder = _commonFuncDI.GetTemplateFolderName(transactionType, false);
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, templateFolder, "Other-2", "value");

            }
            else
            {
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowPartyName", true.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowComponentsOf", false.ToString());
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, "ShowUnitOfManufacture", false.ToString());
                String templateFolder = _commonFuncDI.GetTemplateFolderName(transactionType, false);
                _commonFuncDI.SetAttributeValue(xdDoc, nodeTransactionEdit, templateFolder, "Other-2", "value");
            }
        }
        /// <summary>
        /// Ensures a ProductEdit element exists and writes the product-form defaults. Wholesale
        /// price A, cost price, MRP and the tax-slab field are on. Expiry, manufacture date, batch
        /// number, brand, commission, company name, wholesale prices B and C, product type, opening
        /// stock and both with-or-without-tax choices are off.
        /// </summary>
        private void SetProdutEditForOther(XmlDocument xdDoc)
        {
            XmlNode nodeProductEdit = xdDoc.SelectSingleNode("//ProductEdit");
            if (nodeProductEdit == null)
            {
                nodeProductEdit = xdDoc.CreateElement("ProductEdit");
                xdDoc.DocumentElement.AppendChild(nodeProductEdit);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowMFGDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowWholeSellPriceA", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowCostPrice", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowMRP", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowGSTTaxSlabField", true.ToString());

            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowBrand", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowCommission", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowCompanyName", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowWholeSellPriceB", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowWholeSellPriceC", false.ToString());
            // GSTTaxSlabEnum.Tax18.ToString() stores the member name "Tax18" as the default slab,
            // so renaming that enum member changes the text written to the file.
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "DefaultTaxSlab", GSTTaxSlabEnum.Tax18.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowProductType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowOpeningStock", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowWithOrWithoutTax", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, nodeProductEdit, "ShowPurchaseWithOrWithoutTax", false.ToString());
        }
        #endregion
        #endregion
    }
}
