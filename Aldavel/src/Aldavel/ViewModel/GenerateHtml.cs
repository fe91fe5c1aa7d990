/*
 * Builds a printable invoice (HTML from a template, or a new-format output) for one transaction
 * held in Item, TransactionBody and the totals set by the caller. GetHtml clears the temp folder,
 * derives an output file name and calls GenerateInvoice. That reads receipt settings from the XML
 * settings file into fields, turns the body rows into Product lines, and groups them into tax
 * summaries by HSN code, by GST slab or as one total. GetInvoiceModel then adds party, store,
 * balance, QR-code and label data before the template is filled. Settings must be read before the
 * products are built, because GetProducts depends on flags that the settings set.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using Aldavel.GenerateHtml;
using Aldavel.Model;
using Aldavel.Model.ViewModelBase;
using Constants = CommonLib.Constant;

namespace Aldavel.ViewModel
{
    /// <summary>
    /// Holds the data for one invoice and renders it. Nearly every step dereferences Item.Head, so
    /// Item must be set, with a Head, before any GetHtml overload is called.
    /// </summary>
    public class GenerateHtml
    {
        /// <summary>
        /// Used only when the business layer runs against the web database, to look up the template
        /// stored for the company and transaction type.
        /// </summary>
        private IManageTransactionSetting _manageTransactionSetting;
        /// <summary>
        /// Shared helper service for settings-file paths, XML attribute reads, currency formatting,
        /// QR codes and text escaping; used by almost every method here.
        /// </summary>
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Supplies the previous balance and the payments recorded against a receipt number in
        /// GetInvoiceModel.
        /// </summary>
        IManageTransactions _manageTransactions;
        /// <summary>
        /// Looked up by ShippedToId to get the ship-to party's state code, which decides whether
        /// IGST is shown.
        /// </summary>
        IManagePartners _managePartners;
        /// <summary>
        /// Backing field of ColumnSettings. The Sale free-goods branch of GetProducts reads the
        /// entry whose OrigianalName is "Name" to get the product-name column header.
        /// </summary>
        public List<ColumnSetting> _columnSettings;
        /// <summary>
        /// Starts true. When the setting turns it off, WaterMarkText becomes
        /// CommonProperties.Cancelled instead of the store name.
        /// </summary>
        private bool _showWaterMark = true;
        /// <summary>
        /// When true, the model's HorizontalLine becomes a 1px solid border; otherwise "none".
        /// </summary>
        private bool _showHorizontalLine;
        /// <summary>
        /// Empty until settings are read, which leaves both HeaderRight and HeaderCenter false.
        /// Only the exact strings "Right" and "Center" set those flags.
        /// </summary>
        private string _headerPosition = "";
        /// <summary>
        /// Starts true. TryParse writes straight into this field, so a value that can't be parsed
        /// makes it false.
        /// </summary>
        private bool _showBottomAD = true;
        /// <summary>
        /// CSS colour string from settings (default "#1624EB"), passed through unchanged to the
        /// model.
        /// </summary>
        public string _headerColor;
        /// <summary>
        /// Kept as text and parsed with decimal.TryParse in GetInvoiceModel, so a value that isn't
        /// a number gives a header font size of 0.
        /// </summary>
        public string _headerFontSize;
        /// <summary>
        /// Chooses how GenerateInvoice groups the tax summary: HSNWise groups by HSN code,
        /// GSTSlabWise groups by slab, and any other value gives a single summary row.
        /// </summary>
        public TaxTypeEnum _taxTypeEnum;
        /// <summary>
        /// Backing field for ShowGSTNumberOnReceipt, set from the ShowGSTNumberOnReceipt setting.
        /// </summary>
        private bool _showGSTNumberOnReceipt;
        /// <summary>
        /// Parameterless form leaves every service null, so any path that reads settings or totals
        /// fails until the services exist.
        /// </summary>
        public GenerateHtml()
        { }
        /// <summary>
        /// Stores the four services. Nothing is read or generated until GetHtml is called.
        /// </summary>
        public GenerateHtml(ICommonFuncDI commonFuncDI, IManageTransactions manageTransactions, IManagePartners manageParty
            , IManageTransactionSetting manageTransactionSetting)
        {
            _commonFuncDI = commonFuncDI;
            _manageTransactions = manageTransactions;
            _managePartners = manageParty;
            _manageTransactionSetting = manageTransactionSetting;
        }

        /// <summary>
        /// Master switch for tax output. When false, the GST, IGST, SGST, CGST and CESS totals are
        /// formatted as zero and each product's GSTTaxSlab is "0".
        /// </summary>
        public bool ShowGstTaxSlabColumnAndBottomTax { get; set; }
        /// <summary>
        /// Set from the template's ShowGSTTaxSlabColumnOnReceipt setting. Non-free product rows
        /// keep their slab only when this flag and ShowGstTaxSlabColumnAndBottomTax are both true.
        /// </summary>
        public bool ShowGstTaxSlabColumn { get; set; }
        /// <summary>
        /// Selects the settings node read from the settings file, and chooses which free-goods
        /// branch of GetProducts builds a row.
        /// </summary>
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Wraps _columnSettings. The caller must set it before a Sale with free items is rendered,
        /// because that branch queries it.
        /// </summary>
        public List<ColumnSetting> ColumnSettings { get { return _columnSettings; } set { _columnSettings = value; } }
        /// <summary>
        /// The transaction being printed. Head supplies dates, numbers, transport and e-way fields;
        /// Partner, when set, takes priority over SelectedPartner for client details.
        /// </summary>
        public TransactionHeadListEntity Item { get; set; }
        /// <summary>
        /// Fallback party, used when Item.Partner is null, and as the first choice for the output
        /// file name.
        /// </summary>
        public PartnerEntity SelectedPartner { get; set; }
        public bool _isMarkNShowGST { get; set; }
        /// <summary>
        /// Rounded to DefaultValueDecimalPlaces, this becomes the grand total, used for the
        /// deposit, the balances, the UPI QR amount and the amount in words.
        /// </summary>
        public decimal FinalPrice { get; set; }
        /// <summary>
        /// Rounded to DefaultValueDecimalPlaces and written as plain text into the model's
        /// GrossSale.
        /// </summary>
        public decimal GrossSale { get; set; }
        public decimal NonTaxableAmountTotal { get; set; }
        public decimal ServicesTotal { get; set; }
        public decimal GSTOnServices { get; set; }
        public decimal ProductsTotal { get; set; }
        public decimal GSTOnProducts { get; set; }
        /// <summary>
        /// Formatted as the model's Total. For the "cheque" template type the "₹" sign is then
        /// stripped from that text.
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// Total GST, shown in full as GST or IGST and halved for each of SGST and CGST. Example:
        /// 37.50 gives SGST and CGST of 18.75 each.
        /// </summary>
        public decimal GST { get; set; }
        public decimal TotalDiscount { get; set; }
        /// <summary>
        /// Copied as text into the model's TotalQuantity; it is not computed from the product rows.
        /// </summary>
        public string TotalQuantity { get; set; }
        /// <summary>
        /// Number of decimals used to round FinalPrice and GrossSale, and SumPrice for non-free
        /// rows and Sale free-goods rows. Purchase and Expense free-goods rows round to 2.
        /// </summary>
        public int DefaultValueDecimalPlaces { get; set; }
        public decimal TotalDiscountInPercentage { get; set; }
        /// <summary>
        /// Each tax total reaches the invoice only when its visibility is Visible and
        /// ShowGstTaxSlabColumnAndBottomTax is true. IGST also needs IsIGSTVisible to accept the
        /// ship-to and store state codes.
        /// </summary>
        public Visibility GstVisibility { get; set; }
        public Visibility SgstVisibility { get; set; }
        public Visibility CgstVisibility { get; set; }
        public Visibility CESSVisibility { get; set; }
        public decimal CESS { get; set; }
        /// <summary>
        /// The label properties from here down are filled from settings with defaults, then copied
        /// one-for-one into the model, so templates can rename columns and fields.
        /// </summary>
        public string CESS1_Text { get; set; }
        public string AdCess_Text { get; set; }
        public string CESS2_Text { get; set; }
        public string Insurance_Text { get; set; }
        public string ReferenceNumberText { get; set; }
        public string WorkOrderNumberText { get; set; }
        public string VehicleNumberNumber { get; set; }
        public string TransporterText { get; set; }
        public string ProductCode_Text { get; set; }
        public string Quantity_Text { get; set; }
        public string Weight_Text { get; set; }
        public string Packing_Text { get; set; }
        public string Unit_Price_Text { get; set; }
        public string NonTaxable_Price_Text { get; set; }
        public string NonTaxable_Amount_Text { get; set; }
        public string Amount_Text { get; set; }
        public string NameColumnHeaderText { get; set; }
        public string ShipToNameText { get; set; }
        /// <summary>
        /// Read from the ShowReferenceNumber element's visibilityForPrint attribute. When false,
        /// the model's ReferenceNumber is null.
        /// </summary>
        public bool ShowReferenceNumber { get; set; }
        public string ShipToAddressText { get; set; }
        public string DispatchFromText { get; set; }

        /// <summary>
        /// The GetProducts path does not read this collection; the
        /// BindableTransactionMandiBodyListEntity overload of RemoveBlankFromTransactionBody
        /// filters it.
        /// </summary>
        public ObservableCollection<BindableTransactionMandiBodyListEntity> TransactionMandiBody { get; set; }
        /// <summary>
        /// Source of the invoice lines. Rows with an empty ProductName are skipped, and the first
        /// row's Unit becomes the model's Unit.
        /// </summary>
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody { get; set; }

        /// <summary>
        /// Loads the receipt settings for the current transaction type into this object's
        /// properties and fields, and returns whether the previous balance should be shown. Both a
        /// missing settings file and any exception give false. After an exception, the properties
        /// assigned before the throwing line keep their new values and the rest keep their old
        /// ones.
        /// </summary>
        private bool ReadVisibilitySettingForReceipt()
        {
            try
            {
                // The settings file name depends on the store type and sits under the system file
                // path.
                string receiptFilePath = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
                // Without the file, nothing is read, so every label and flag keeps its current
                // value.
                if (!File.Exists(receiptFilePath))
                {
                    return false;
                }
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(receiptFilePath);
                // The node is chosen by the TransactionType property, while the template folder
                // name below comes from Item.Head.TransactionType.
                string nodeName = _commonFuncDI.GetNodeName(TransactionType);
                var node = xmlDoc.SelectSingleNode("//" + nodeName);
                var templateName = _commonFuncDI.GetTemplateFolderName(Item.Head.TransactionType);
                // In web-database mode the template comes from the stored transaction setting
                // instead of the settings file. Either way the template name is not used further
                // here.
                if (BusinessLayer.CommonBusniess.useWebDatabase)
                {
                    ReadSettingForMultiUser();
                }
                else
                {
                    string template = _commonFuncDI.ReadeAttrAsStr(node, templateName, "value");
                }

                // Defaults to true. Convert.ToBoolean throws on text other than true or false (in
                // any case), and the catch then makes the method return false.
                bool showPreviousBalance = Convert.ToBoolean(_commonFuncDI.ReadeAttrAsStr(node, templateName, "ShowPreviousBalance", true.ToString()));

                var ShowGstTaxSlabColumnOnReceipt = _commonFuncDI.ReadeAttrAsStr(node, templateName, "ShowGSTTaxSlabColumnOnReceipt", true.ToString());
                // This flag is consumed by GetProducts, which is why GenerateInvoice must read the
                // settings before building products.
                ShowGstTaxSlabColumn = Convert.ToBoolean(ShowGstTaxSlabColumnOnReceipt);
                var ShowGSTNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowGSTNumberOnReceipt", "value", "true");
                // Case-insensitive compare, so "True" and "TRUE" enable it; any other text
                // disables it.
                ShowGSTNumberOnReceipt = ShowGSTNumber.ToLower() == "true" ? true : false;
                CESS1_Text = _commonFuncDI.ReadeAttrAsStr(node, "CESS1_Text", "value", "CESS1");
                AdCess_Text = _commonFuncDI.ReadeAttrAsStr(node, "ADCESS_Text", "value", "AdCess");
                CESS2_Text = _commonFuncDI.ReadeAttrAsStr(node, "CESS2_Text", "value", "CESS2");
                Insurance_Text = _commonFuncDI.ReadeAttrAsStr(node, "Insurance_Text", "value", "Insurnace");
                ReferenceNumberText = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "value", "Reference");

                // Reads the visibilityForPrint attribute of the same element whose value attribute
                // supplies ReferenceNumberText.
                var showReferenceNumbe = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "visibilityForPrint", true.ToString());
                ShowReferenceNumber = Convert.ToBoolean(showReferenceNumbe);

                WorkOrderNumberText = _commonFuncDI.ReadeAttrAsStr(node, "ShowWorkOrderNumber", "value", "WorkOrderNumber");
                VehicleNumberNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowVehicleNumber", "value", "VehicleNumber");
                TransporterText = _commonFuncDI.ReadeAttrAsStr(node, "ShowTransporter", "value", "Transporter");
                ShipToNameText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToName", "value", "Shipped To");
                ShipToAddressText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToAddress", "value", "Shipped To Address");
                DispatchFromText = _commonFuncDI.ReadeAttrAsStr(node, "ShowDispatchFrom", "value", "Dispatch From");

                ProductCode_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowProductCode", "value", "Product Code");
                Quantity_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowQuantity", "value", "Qty");
                Weight_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowWeight", "value", "Weight");
                Packing_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowPacking", "value", "Pack");
                Unit_Price_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowPrice", "value", "Unit Price");
                NonTaxable_Price_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowNonTaxableRate", "value", "NonTaxable Price");
                NonTaxable_Amount_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowNonTaxableAmount", "value", "NonTaxable Amount");
                Amount_Text = _commonFuncDI.ReadeAttrAsStr(node, "ShowAmount", "value", "Amount");
                NameColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowProductName", "value", "Name");
                // TryParse gives false for text it can't parse, so a malformed watermark setting
                // turns the watermark into the cancelled text.
                bool.TryParse(_commonFuncDI.ReadeAttrAsStr(node, "ShowWaterMark", "value", true.ToString()), out bool waterMark);
                _showWaterMark = waterMark;
                bool.TryParse(_commonFuncDI.ReadeAttrAsStr(node, "ShowHorizontalLine", "value", false.ToString()), out bool showHorizontalLine);
                _showHorizontalLine = showHorizontalLine;

                // The default "Right" sets HeaderRight, unless the file stores another value.
                _headerPosition = _commonFuncDI.ReadeAttrAsStr(node, "headerPosition", "value", "Right");

                // Written directly into the field, so the initializer value of true is lost on a
                // parse failure.
                bool.TryParse(_commonFuncDI.ReadeAttrAsStr(node, "ShowBottomAD", "value", "true"), out _showBottomAD);

                // The default is HSNWise. Parsing ignores case, and text that matches no enum name
                // leaves _taxTypeEnum as it was.
                var taxType = _commonFuncDI.ReadeAttrAsStr(node, "TaxType", "value", TaxTypeEnum.HSNWise.ToString());
                if (Enum.TryParse(typeof(TaxTypeEnum), taxType, true, out object result))
                {
                    // Converts the boxed result back through its name to get the typed enum value.
                    _taxTypeEnum = (TaxTypeEnum)Enum.Parse(typeof(TaxTypeEnum), result.ToString());
                }
                _headerColor = _commonFuncDI.ReadeAttrAsStr(node, "HeaderColor", "value", "#1624EB");
                // Default "20". This stays text until GetInvoiceModel parses it.
                _headerFontSize = _commonFuncDI.ReadeAttrAsStr(node, "HeaderFontSzie", "value", "20");
                // The properties above were assigned as side effects; only the previous-balance
                // flag is returned.
                return showPreviousBalance;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged.
                log.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns the Template of the company's transaction setting for TransactionType, or an
        /// empty string when none exists.
        /// </summary>
        private string ReadSettingForMultiUser()
        {
            var companyId = _commonFuncDI.GetSelectedCompanyId();
            TransactionSettingDetail templateName = _manageTransactionSetting.GetTransactionSetting(_commonFuncDI.GetSelectedCompanyId(), TransactionType);

            // A company with no saved setting for this transaction type yields an empty template
            // name instead of a null.
            if (templateName == null)
            {
                return "";
            }
            return templateName.Template;
        }

        /// <summary>
        /// Combined with Item.Head.MarkForGST when the store GST number is chosen in
        /// GetInvoiceModel.
        /// </summary>
        public bool ShowGSTNumberOnReceipt { get => _showGSTNumberOnReceipt; set => _showGSTNumberOnReceipt = value; }
        public string ReceiptNumber { get; set; }
        /// <summary>
        /// Fallback purchase invoice number, used when Item.Head.InvoiceNumber is null.
        /// </summary>
        public string PInvoiceNumber { get; set; }
        /// <summary>
        /// Passed to the UPI QR generator to decide whether the grand total goes into the code.
        /// </summary>
        public bool ShowAmountInQRCode { get; set; }
        public string HeaderPosition { get; set; }
        public bool ShowHeaderRight { get; set; }
        public bool ShowHeaderCenter { get; set; }

        /// <summary>
        /// Entry point for a full invoice. It builds the file name, optionally empties the temp
        /// folder, generates the invoice and returns the HTML path, which is null for the new
        /// format.
        /// </summary>
        public string GetHtml(string folderName,
            string type, bool isCleareTemp = true, bool useNewFormat = false, string copyText = "Original")
        {
            // The name is the party name plus "_" plus the receipt number, preferring
            // SelectedPartner's name over the head's PartyName.
            var fileName1 = (SelectedPartner != null ? SelectedPartner.Name : Item.Head.PartyName) + "_" + Item.Head.ReceiptNumber;
            fileName1 = _commonFuncDI.ReplaceInvalidCharForFileName(fileName1);
            // Deleting the whole temp directory first removes earlier invoices and asset copies,
            // so the new output and its template files start from an empty folder.
            if (isCleareTemp)
            {
                string tempPath = _commonFuncDI.GetTempPath();
                ClearDirectory(tempPath);
            }
            // After invalid file-name characters are replaced, colons and spaces are removed as
            // well.
            fileName1 = fileName1.Replace(":", "").Replace(" ", "");
            // copyText ends up in the model's CopyText, so the same data can be printed with
            // different copy captions.
            return GenerateInvoice(fileName: fileName1, folderName: folderName, type: type, useNewFormat: useNewFormat, copyText: copyText);
        }

        /// <summary>
        /// Renders a caller-supplied model instead of the built-in InvoiceModel, then, when
        /// vehicleDetail is given, renders it into the same output file as a second pass.
        /// </summary>
        public string GetHtml<I, V>(I invoiceModel, V vehicleDetail, string folderName,
            string type, bool isCleareTemp = true, bool useNewFormat = false)
        {
            var fileName = (SelectedPartner != null ? SelectedPartner.Name : Item.Head.PartyName) + "_" + Item.Head.ReceiptNumber;
            fileName = _commonFuncDI.ReplaceInvalidCharForFileName(fileName);
            string returnPath;
            if (isCleareTemp)
            {
                string tempPath = _commonFuncDI.GetTempPath();
                ClearDirectory(tempPath);
            }
            fileName = fileName.Replace(":", "").Replace(" ", "");
            // This generic path skips GetProducts and GetInvoiceModel; only the settings are read
            // before the template is filled.
            returnPath = GenerateInvoice(invoiceModel, fileName: fileName, folderName: folderName, type: type, useNewFormat);
            // The second pass uses the HTML already written to temp as its template, so the
            // vehicle details fill whatever placeholders the first pass left.
            if (vehicleDetail != null)
            {
                // The path is rebuilt here because with the new format the first pass returns
                // null.
                returnPath = _commonFuncDI.GetTempPath();
                returnPath = returnPath + "\\" + fileName + ".html";
                if (File.Exists(returnPath))
                {
                    // Passing the rooted path makes GenerateInvoice<I> use that file as both
                    // template and output, overwriting it in place.
                    returnPath = GenerateInvoice(vehicleDetail, fileName: returnPath, folderName: folderName, type: type, useNewFormat);
                }
            }
            return returnPath;
        }
        /// <summary>
        /// Opens a generated file or a link, trying ChromeLauncher first and falling back to the
        /// shell's default handler.
        /// </summary>
        public void OpenFile(string filePath)
        {
            bool linkOpen = false;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            if (!filePath.StartsWith("https"))
            {
                linkOpen = ChromeLauncher.OpenLink("file:///" + filePath);

            }
            else
            {
                linkOpen = ChromeLauncher.OpenLink(filePath);
            }
            if (!linkOpen)
            {
                Process process = new Process();
                try
                {
                    // UseShellExecute lets the operating system pick the program associated with
                    // the file type or URL.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = filePath;
                    process.Start();
                }
                catch (Exception ex)
                {
                    // A failure to open is written to the console only; no exception reaches the
                    // caller.
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the InvoiceModel from the current state and writes it through a template. Returns
        /// the temp HTML path for the old format, or null for the new format.
        /// </summary>
        private string GenerateInvoice(string fileName, string folderName = "InvoiceTemplates", 
            string type = "sample1", bool useNewFormat = false, string copyText = "Original Copy")
        {
            // Must come first: this call sets _taxTypeEnum, the label texts and
            // ShowGstTaxSlabColumn, which the following steps read.
            var showPreviousBalance = ReadVisibilitySettingForReceipt();
            // The product list is built before tax grouping, because every summary row is computed
            // from these Product objects.
            List<Product> ls = GetProducts();
            InvoiceGenerator ig = new InvoiceGenerator();

            var hsnCodes = new List<HSNCode>();
            // The setting chooses the grouping: one row per HSN code, one per GST slab, or one row
            // for all products.
            if (_taxTypeEnum == TaxTypeEnum.HSNWise)
            {
                hsnCodes = GetHSNCodes(ls);
            }
            else if (_taxTypeEnum == TaxTypeEnum.GSTSlabWise)
            {
                hsnCodes = GetPercentageWise(ls);
            }
            else
            {
                hsnCodes = GetTaxInfo(ls);
            }

            // The model carries the products, the tax summaries and the previous-balance flag,
            // along with party, store and totals data.
            InvoiceModel invoiceModel = GetInvoiceModel(ls, hsnCodes, showPreviousBalance, copyText);

            // Cheque templates get the Total without the rupee sign; other templates keep the
            // formatted currency text.
            if (type == "cheque")
            {
                invoiceModel.Total = invoiceModel.Total.Replace("₹", "");
            }
            string returnPath = null;
            // The old format writes an HTML file into temp; the new format passes the model to
            // InvoiceGeneratorNewFormat and produces no path here.
            if (!useNewFormat)
            {
                returnPath = _commonFuncDI.GetTempPath();

                // Example: temp path C:\Temp and file name Ram_12 give C:\Temp\Ram_12.html.
                returnPath = returnPath + "\\" + fileName + ".html";
                log.Info("Invoice Path : " + returnPath);

                // The template is Templates/<folderName>/<type>/invoice.html under the application
                // base directory, e.g. Templates//InvoiceTemplates//sample1//invoice.html with the
                // defaults.
                string templatePath = AppDomain.CurrentDomain.BaseDirectory + "Templates//"
                    + folderName + "//" + type + "//invoice.html";
                ig.GenerateInvoice<InvoiceModel>(templatePath, returnPath, invoiceModel);
                // Copies the template folder's companion files next to the output so relative
                // references in the HTML resolve.
                CommonFunc.CopyTemplateFiles(returnPath, "Templates//" + folderName + "//" + type);
            }
            else
            {
                Aldavel.ViewModel.InvoiceGen.InvoiceGeneratorNewFormat invoiceGeneratorNewFormat = new InvoiceGen.InvoiceGeneratorNewFormat();
                invoiceGeneratorNewFormat.GenerateInvoice(invoiceModel);
            }
            return returnPath;
        }

        /// <summary>
        /// Produces a list holding at most one summary row for all products, used when the tax type
        /// is neither HSN-wise nor slab-wise.
        /// </summary>
        private List<HSNCode> GetTaxInfo(List<Product> products)
        {
            List<HSNCode> hsnCodeList = new List<HSNCode>();

            var hsnCode = GetTaxInfoModel(products);
            // GetTaxInfoModel returns null only for a null list, which leaves the summary empty.
            if (hsnCode != null)
            {
                hsnCodeList.Add(hsnCode);
            }
            return hsnCodeList;
        }

        /// <summary>
        /// Groups products by their GSTTaxSlab text and adds one summary row per slab.
        /// </summary>
        private List<HSNCode> GetPercentageWise(List<Product> products)
        {
            List<HSNCode> hsnCodeList = new List<HSNCode>();

            // Products whose slab was forced to "0" in GetProducts all fall into a single "0"
            // group.
            foreach (var item in products.GroupBy(x => x.GSTTaxSlab).ToList())
            {
                var hsnCode = GetGSTTaxSlabModel(item);
                if (hsnCode != null)
                {
                    hsnCodeList.Add(hsnCode);
                }
            }
            return hsnCodeList;
        }

        /// <summary>
        /// Fills a template with any model type. A rooted fileName is the output path, and if that
        /// file already exists it is also the template, so repeated calls fill one file step by
        /// step.
        /// </summary>
        private string GenerateInvoice<I>(I invoiceModel,
            string fileName, string folderName = "InvoiceTemplates", string type = "sample1", bool useNewFormat = false)
        {
            // Called for its side effects on labels and flags; the returned previous-balance flag
            // is not used here.
            var showPreviousBalance = ReadVisibilitySettingForReceipt();
            InvoiceGenerator ig = new InvoiceGenerator();

            string returnPath = null;
            if (!useNewFormat)
            {
                // A bare name becomes <temp>\<name>.html; a rooted path is used as is.
                if (!Path.IsPathRooted(fileName))
                {
                    returnPath = _commonFuncDI.GetTempPath();

                    returnPath = returnPath + "\\" + fileName + ".html";
                }
                else
                {
                    returnPath = fileName;
                }

                log.Info("Invoice Path : " + returnPath);

                string templatePath = null;
                // File.Exists checks fileName as given, so a bare name is resolved against the
                // current working directory, not the temp folder.
                if (!File.Exists(fileName))
                {
                    templatePath = AppDomain.CurrentDomain.BaseDirectory + "Templates//"
                        + folderName + "//" + type + "//invoice.html";
                }
                else
                {
                    templatePath = fileName;
                }
                // The template path and the output path can be the same file here, in which case
                // the generator rewrites it.
                ig.GenerateInvoice<I>(templatePath, returnPath, invoiceModel);
                CommonFunc.CopyTemplateFiles(returnPath, "Templates//" + folderName + "//" + type);
            }
            else
            {
                // The new-format generator receives only the model and no path, so the method
                // returns null.
                Aldavel.ViewModel.InvoiceGen.InvoiceGeneratorNewFormat invoiceGeneratorNewFormat = new InvoiceGen.InvoiceGeneratorNewFormat();
                invoiceGeneratorNewFormat.GenerateInvoice<I>(invoiceModel);
            }
            return returnPath;
        }

        /// <summary>
        /// Groups products by HSN code and builds one tax summary row per code.
        /// </summary>
        private List<HSNCode> GetHSNCodes(List<Product> products)
        {
            List<HSNCode> hsnCodeList = new List<HSNCode>();

            // Example: three products with HSN codes 1001, 1001 and 2002 give two groups and at
            // most two rows.
            foreach (var item in products.GroupBy(x => x.HSNCode).ToList())
            {
                HSNCode hsn = GetHSNCodeModel(item);
                if (hsn != null)
                {
                    hsnCodeList.Add(hsn);
                }
            }
            return hsnCodeList;
        }
        /// <summary>
        /// Builds one HSN summary row. It returns null for a null group or a null HSN key, so
        /// products without a code are left out of the summary.
        /// </summary>
        private HSNCode GetHSNCodeModel(IGrouping<string, Product> item)
        {
            // The null-key check is what drops products with a null HSNCode; an empty-string code
            // still forms its own group.
            if (item == null || item.Key == null)
            {
                return null;
            }
            // TaxableValue sums Price minus DiscountAmount for rows with a non-empty Price (100−10
            // plus 50 gives 140). IGST is the summed GST; CGST and SGST are half of it, rounded to
            // 2 with banker's rounding (GST 10.05 and 3 give 6.525, shown as 6.52). Rates come
            // from the first product's slab with "Tax" removed, halved: "Tax18" gives "9%", "Tax5"
            // gives "2.5%".
            return new HSNCode
            {
                HSN = item.Key,
                TaxableValue = item.Where(x => x.Price != null && x.Price != "").Select(x => (Convert.ToDecimal(x.Price) - Convert.ToDecimal(x.DiscountAmount))).Sum().ToString(),
                GSTTaxSlab = item.FirstOrDefault().GSTTaxSlab,
                CGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                IGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST))).Sum(), 2).ToString(),
                SGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                SGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%",
                CGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%"
            };
        }

        /// <summary>
        /// Same calculation as GetHSNCodeModel but grouped by slab, so the group key becomes
        /// GSTTaxSlab and HSN stays unset.
        /// </summary>
        private HSNCode GetGSTTaxSlabModel(IGrouping<string, Product> item)
        {
            if (item == null || item.Key == null)
            {
                return null;
            }
            // The rates are taken from the first product of the group; because the group is keyed
            // by slab, every product in it has the same slab.
            return new HSNCode
            {
                TaxableValue = item.Where(x => x.Price != null && x.Price != "").Select(x => (Convert.ToDecimal(x.Price) - Convert.ToDecimal(x.DiscountAmount))).Sum().ToString(),
                GSTTaxSlab = item.Key,
                CGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                IGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST))).Sum(), 2).ToString(),
                SGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                SGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%",
                CGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%"
            };
        }
        /// <summary>
        /// One summary over the whole list. The rates are taken from the first product, so an empty
        /// list throws on FirstOrDefault().GSTTaxSlab.
        /// </summary>
        private HSNCode GetTaxInfoModel(List<Product> item)
        {
            if (item == null)
            {
                return null;
            }
            // The totals use the same formulas as the grouped versions, applied to every product;
            // a non-empty slab text that isn't a number, once "Tax" is removed, makes
            // Convert.ToDecimal throw.
            return new HSNCode
            {
                TaxableValue = item.Where(x => x.Price != null && x.Price != "").Select(x => (Convert.ToDecimal(x.Price) - Convert.ToDecimal(x.DiscountAmount))).Sum().ToString(),
                CGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                IGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST))).Sum(), 2).ToString(),
                SGSTHSNWise = Math.Round(item.Select(x => (Convert.ToDecimal(x.GST)) / 2).Sum(), 2).ToString(),
                SGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%",
                CGSTRate = ((Convert.ToDecimal(item.FirstOrDefault().GSTTaxSlab.Replace("Tax", "")) / 2)).ToString() + "%"
            };
        }

        /// <summary>
        /// Returns the TransactionMandiBody entries whose ProductName is non-empty.
        /// </summary>
        protected IEnumerable<BindableTransactionMandiBodyListEntity> RemoveBlankFromTransactionBody(IEnumerable<BindableTransactionMandiBodyListEntity> TransactionBody)
        {
            return TransactionMandiBody.Where(x => (!string.IsNullOrEmpty(x.ProductName)));
        }

        /// <summary>
        /// Drops body rows with a null or empty ProductName, so trailing blank grid rows do not
        /// become invoice lines or consume serial numbers.
        /// </summary>
        protected IEnumerable<BindableTransactionBodyListEntity> RemoveBlankFromTransactionBody(IEnumerable<BindableTransactionBodyListEntity> TransactionBody)
        {
            return TransactionBody.Where(x => (!string.IsNullOrEmpty(x.ProductName)));
        }


        /// <summary>
        /// Converts the non-blank body rows into Product lines. A row with Free equal to 0 always
        /// becomes a full line. A row with free quantity becomes a line only for Sale, Purchase or
        /// Expense, each with its own set of fields; for other transaction types it is skipped.
        /// </summary>
        private List<Product> GetProducts()
        {
            // Serial numbers run from 1 across all added rows, including any padding rows added at
            // the end; Expense free rows do not take a number.
            int serialNumberCounter = 1;
            List<Product> ls = new List<Product>();
            foreach (var item in RemoveBlankFromTransactionBody(TransactionBody))
            {
                // A Quantity that can't be parsed gives 0 here, and therefore a NonTaxableAmount
                // of 0 in the branches that use this result.
                decimal.TryParse(item.Quantity, out decimal result);
                // Free equal to 0 takes the normal path; any other value takes the
                // transaction-type branches below.
                if (item.Free == 0)
                {
                    // UnitPrice comes from GetUnitPrice (rate or net rate, per setting). The slab
                    // is kept only when both slab flags are true, otherwise "0". Discount text
                    // appears only for amount-type discounts. NonTaxableAmount is the parsed
                    // quantity times NonTaxableRate, e.g. 3 × 2.50 gives 7.50. Image bytes are
                    // Base64-encoded, or empty.
                    ls.Add(new Product
                    {
                        SNumber = (serialNumberCounter++).ToString(),
                        Packing = item.Packing,
                        BatchNumber = item.BatchNumber,
                        ExpiryDate = _commonFuncDI.ConvertYearToTwoDigit(item.ExpiryDate),
                        MFGDate = _commonFuncDI.ConvertYearToTwoDigit(item.MFGDate),
                        Name = _commonFuncDI.ReplaceInvalidCharForXml(item.ProductName),
                        Quantity = Convert.ToString(item.Quantity),
                        UnitPrice = GetUnitPrice(item),
                        GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                        Price = Convert.ToString(Math.Round(item.SumPrice, DefaultValueDecimalPlaces)),
                        NonTaxablePrice = item.NonTaxableRate,
                        NonTaxableAmount = (Math.Round((result * Convert.ToDecimal(item.NonTaxableRate)), 2)).ToString(),
                        ShowGST = item.ShowGST,
                        HSNCode = item.HSNCode,
                        MRP = item.MRP,
                        Discount = item.DiscountType == DiscountTypeEnum.Amount.ToString() ? item.Discount : "",
                        DiscountAmount = GetDiscountAmount(item),
                        GSTTaxSlab = ShowGstTaxSlabColumnAndBottomTax && ShowGstTaxSlabColumn ? item.GSTTaxSlab : "0",
                        Unit = item.Unit,
                        AdCESS = item.CESS,
                        MFRName = item.MFRName,
                        Amount5 = Math.Round(item.Amount5, 2),
                        Amount12 = Math.Round(item.Amount12, 2),
                        Amount18 = Math.Round(item.Amount18, 2),
                        SizeName = item.SizeName,
                        BrandName = item.BrandName,
                        Image = item.Image != null ? Convert.ToBase64String(item.Image) : "",
                        Category = item.Category,
                        Weight = item.Weight,
                        ProductCode = item.ProductCode
                    });
                }
                else
                {
                    // Sale free rows show quantity as Quantity + Plus + Free, use Price as the
                    // unit price regardless of the unit-price setting, and set ProductNameHeader
                    // from ColumnSettings. NonTaxableAmount here uses
                    // Convert.ToDecimal(item.Quantity), which throws on text that is not a number.
                    if (TransactionType == TransactionType.Sale)
                    {
                        ls.Add(new Product
                        {
                            ProductNameHeader = ColumnSettings.Where(x => x.OrigianalName == "Name").FirstOrDefault()?.Name,
                            SNumber = (serialNumberCounter++).ToString(),
                            Name = _commonFuncDI.ReplaceInvalidCharForXml(item.ProductName),
                            Quantity = Convert.ToString(item.Quantity) + CommonProperties.Plus + Convert.ToString(item.Free),
                            UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                            GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                            Price = Convert.ToString(Math.Round(item.SumPrice, DefaultValueDecimalPlaces)),
                            NonTaxablePrice = item.NonTaxableRate,
                            NonTaxableAmount = (Math.Round((Convert.ToDecimal(item.Quantity) * Convert.ToDecimal(item.NonTaxableRate)), 2)).ToString(),
                            ShowGST = item.ShowGST,
                            HSNCode = item.HSNCode,
                            BatchNumber = item.BatchNumber,
                            ExpiryDate = _commonFuncDI.ConvertYearToTwoDigit(item.ExpiryDate),
                            MFGDate = _commonFuncDI.ConvertYearToTwoDigit(item.MFGDate),
                            Packing = item.Packing,
                            Discount = item.DiscountType == DiscountTypeEnum.Amount.ToString() ? item.Discount : "",
                            DiscountAmount = GetDiscountAmount(item),
                            GSTTaxSlab = ShowGstTaxSlabColumnAndBottomTax ? item.GSTTaxSlab : "0",
                            Unit = item.Unit,
                            AdCESS = item.CESS,
                            MFRName = item.MFRName,
                            Amount5 = item.Amount5,
                            Amount12 = item.Amount12,
                            Amount18 = item.Amount18,
                            SizeName = item.SizeName,
                            BrandName = item.BrandName,
                            Image = item.Image != null ? Convert.ToBase64String(item.Image) : "",
                            Category = item.Category,
                            Weight = item.Weight,
                            ProductCode = item.ProductCode
                        });
                    }

                    // Purchase free rows round SumPrice to 2 instead of DefaultValueDecimalPlaces
                    // and do not set the Amount5/12/18 fields.
                    if (TransactionType == TransactionType.Purchase)
                    {
                        ls.Add(new Product
                        {
                            SNumber = (serialNumberCounter++).ToString(),
                            Name = _commonFuncDI.ReplaceInvalidCharForXml(item.ProductName),
                            Quantity = Convert.ToString(item.Quantity) + CommonProperties.Plus + Convert.ToString(item.Free),
                            UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                            GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                            Price = Convert.ToString(Math.Round(item.SumPrice, 2)),
                            NonTaxablePrice = item.NonTaxableRate,
                            NonTaxableAmount = (Math.Round((result * Convert.ToDecimal(item.NonTaxableRate)), 2)).ToString(),
                            ShowGST = item.ShowGST,
                            HSNCode = item.HSNCode,
                            BatchNumber = item.BatchNumber,
                            ExpiryDate = _commonFuncDI.ConvertYearToTwoDigit(item.ExpiryDate),
                            MFGDate = _commonFuncDI.ConvertYearToTwoDigit(item.MFGDate),
                            Packing = item.Packing,
                            Discount = item.DiscountType == DiscountTypeEnum.Amount.ToString() ? item.Discount : "",
                            DiscountAmount = GetDiscountAmount(item),
                            GSTTaxSlab = ShowGstTaxSlabColumnAndBottomTax ? item.GSTTaxSlab : "0",
                            Unit = item.Unit,
                            AdCESS = item.CESS,
                            MFRName = item.MFRName,

                            SizeName = item.SizeName,
                            BrandName = item.BrandName,
                            Image = item.Image != null ? Convert.ToBase64String(item.Image) : "",
                            Category = item.Category,
                            Weight = item.Weight,
                            ProductCode = item.ProductCode
                        });
                    }

                    // Expense free rows carry only name, quantity, prices, GST, unit and cess,
                    // with no serial number.
                    if (TransactionType == TransactionType.Expense)
                    {
                        ls.Add(new Product
                        {
                            Name = _commonFuncDI.ReplaceInvalidCharForXml(item.ProductName),
                            Quantity = Convert.ToString(item.Quantity) + CommonProperties.Plus + Convert.ToString(item.Free),
                            UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                            GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                            Price = Convert.ToString(Math.Round(item.SumPrice, 2)),
                            ShowGST = item.ShowGST,
                            Unit = item.Unit,
                            AdCESS = item.CESS
                        });
                    }
                }
            }

            // On an imperial screen the list is padded with blank, numbered products when it has
            // fewer than 31 rows.
            if (CommonFunc.IsImperialScreen())
            {
                if (ls.Count < 31)
                {
                    var count1 = ls.Count;
                    var counter1 = ls.Count;
                    // The loop runs from the current count up to 31 minus that count. Example: 10
                    // rows run i from 10 to 21, adding 12 blank rows numbered 11 to 22.
                    for (int i = counter1; i <= 31 - count1; i++)
                    {
                        ls.Add(new Product { SNumber = (serialNumberCounter++).ToString() });
                    }
                }
            }
            return ls;
        }

        /// <summary>
        /// Returns the unit price to print, rounded to 2, choosing NetRate or Price according to
        /// the UnitPriceColumn setting for the head's transaction type.
        /// </summary>
        private string GetUnitPrice(BindableTransactionBodyListEntity item)
        {
            var fileName = _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType.ToString());
            var nodeName = _commonFuncDI.GetNodeName(Item.Head.TransactionType);
            string xPath = "//" + nodeName + "//UnitPriceColumn";
            // The setting is read per call, so every non-free product causes one settings read.
            // The default is Rate, which prints Price.
            var unitPriceType = _commonFuncDI.ReadAttribute<string>(fileName, xPath, "value", UnitPriceType.Rate.ToString());
            var unitPrice = "";
            // Only the exact text "NetRate" selects the net rate; any other value falls back to
            // Price.
            if (unitPriceType == UnitPriceType.NetRate.ToString())
            {
                unitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.NetRate), 2));
            }
            else
            {
                unitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2));
            }
            return unitPrice;
        }

        /// <summary>
        /// Returns the discount as text, computed by CommonCalucation from the row total rounded to
        /// 2, the discount value and its type.
        /// </summary>
        private string GetDiscountAmount(BindableTransactionBodyListEntity item)
        {
            var price = Math.Round(item.SumPrice, 2);
            var discount = Convert.ToDecimal(item.Discount);
            // Enum.Parse needs DiscountType to be an exact DiscountTypeEnum name; an empty or
            // unknown type throws.
            DiscountTypeEnum discountType = (DiscountTypeEnum)Enum.Parse(typeof(DiscountTypeEnum), item.DiscountType);

            return CommonCalucation.GetDiscountAmount(price, discountType, discount).ToString();
        }

        /// <summary>
        /// Assembles everything a template can show: client and store details, totals formatted as
        /// currency, balances, QR images, e-way bill fields, labels from settings, and layout
        /// flags.
        /// </summary>
        private InvoiceModel GetInvoiceModel(List<Product> products, List<HSNCode> hsnCodes, bool showPreviousBalance, string copyText = "Original Copy")
        {
            string imagePath = null;
            string imagePathUPIPayment = null;
            // FinalPrice rounded to DefaultValueDecimalPlaces: the grand total used throughout.
            var grandTotal = Math.Round(FinalPrice, DefaultValueDecimalPlaces);
            // Rounded the same way as the grand total, but it goes into the model as plain
            // ToString text, not as currency.
            var grossAmount = Math.Round(GrossSale, DefaultValueDecimalPlaces);

            string finalBalanceText;
            decimal depositedAmountInDecimal = 0;
            decimal? previousBalanceInDecimal;
            decimal? finalBalanceAfterDepositInDecimal;
            finalBalanceText = _commonFuncDI.ConvertNumberToCurrency(12, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces);

            previousBalanceInDecimal = decimal.Zero;
            // Item.Partner takes priority over SelectedPartner; the receipt number excludes the
            // current invoice when the previous balance is queried.
            var partyEntity = Item.Partner != null ? Item.Partner : SelectedPartner;
            var receiptNumber = Item.Head != null ? Item.Head.ReceiptNumber : "";

            // When the setting is off, or no party is known, PreviousBalance stays null, so the
            // template can hide it. The balance sums below treat null as 0.
            if (showPreviousBalance && partyEntity != null)
            {
                previousBalanceInDecimal = _manageTransactions.GetPreviousBalance(partyEntity.Id, partyEntity.Customer, partyEntity.Supplier, receiptNumber);
            }
            else
            {
                previousBalanceInDecimal = null;
            }
            // The deposit is the whole grand total for a Cash invoice. Otherwise, or when the
            // grand total is 0, it is the sum of payment heads that reference this receipt number.
            if (Item.Head != null)
            {
                depositedAmountInDecimal = Item.Head.InvoiceType == InvoiceType.Cash ? grandTotal : decimal.Zero;
                if (depositedAmountInDecimal == decimal.Zero)
                {
                    // Example: a credit invoice with payments of 200 and 100 referencing it gives
                    // a deposit of 300.
                    depositedAmountInDecimal = _manageTransactions.ListHeadPaymentByReference(Item.Head.ReceiptNumber).Sum(x => x.Head.TotalPrice);
                }
            }
            // The amount still due on this invoice alone. Example: grand total 1000 with a deposit
            // of 300 gives 700.
            var currentBalanceInDecimal = grandTotal - depositedAmountInDecimal;
            // The UPI QR code is generated only when the store has a UPI id; ShowAmountInQRCode
            // decides whether the grand total is included.
            if (!string.IsNullOrEmpty(Common.CommonInfo.StoreUPIId))
            {
                imagePathUPIPayment = _commonFuncDI.GenerateQRCodeForUPIPayment(Common.CommonInfo.StoreUPIId, grandTotal.ToString(), ShowAmountInQRCode);
            }

            string imagePathGoogleReview = null;
            string imagePathMenu = null;
            // Review and menu QR images are made only when their URLs are configured; otherwise
            // their paths stay null.
            if (!string.IsNullOrEmpty(Common.CommonInfo.StoreGoogleReviewUrl))
            {
                imagePathGoogleReview = _commonFuncDI.GenerateQRCode(Common.CommonInfo.StoreGoogleReviewUrl);
            }
            if (!string.IsNullOrEmpty(Common.CommonInfo.StoreMenuUrl))
            {
                imagePathMenu = _commonFuncDI.GenerateQRCode(Common.CommonInfo.StoreMenuUrl);
            }

            // Previous balance plus this invoice before any deposit. Example: 500 + 1000 gives
            // 1500.
            decimal finalBalanceInDecimal = previousBalanceInDecimal.GetValueOrDefault() + grandTotal;

            finalBalanceAfterDepositInDecimal = 0;

            // Returns and credit notes reduce what the party owes, so the amount due is
            // subtracted. Example: previous 500 and due 700 give −200, against 1200 for a sale.
            if (Item.Head.TransactionType == TransactionType.SaleReturn || Item.Head.TransactionType == TransactionType.CreditNote)
            {
                finalBalanceAfterDepositInDecimal = previousBalanceInDecimal.GetValueOrDefault() - currentBalanceInDecimal;
            }
            else
            {
                finalBalanceAfterDepositInDecimal = previousBalanceInDecimal.GetValueOrDefault() + currentBalanceInDecimal;
            }

            // Page width comes from the Transactiondit/PageWidth setting (default "20"). Page
            // height is set later: "7" for fewer than 10 products, otherwise count × 0.75, so 12
            // products give "9".
            var widthNodeName = "//Transactiondit//PageWidth";
            var pageWidth = _commonFuncDI.ReadAttribute<string>(_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType), widthNodeName, "value", "20");

            string stateCode = Common.CommonInfo.StoreStateCode;
            // A known party supplies its state code through its state name; otherwise the state
            // code typed into the head is used.
            var IsPartyExist = IsPartyExistInDatabase();
            if (IsPartyExist)
            {
                stateCode = Item.Partner != null ? CommonFunc.GetStateCodeByName(Item.Partner.State) : CommonFunc.GetStateCodeByName(SelectedPartner.State);
            }
            else
            {
                stateCode = Item.Head.StateCode;
            }
            // This state code decides IGST visibility: the ship-to party's state when ShippedToId
            // is set, otherwise the client's state.
            string shippedToStateCode = "";

            if (!string.IsNullOrEmpty(Item.Head.ShippedToId))
            {
                // When the ship-to id matches no party, shippedToStateCode stays empty.
                var shipTo = _managePartners.GetParty(Item.Head.ShippedToId).FirstOrDefault();
                if (shipTo != null)
                {
                    shippedToStateCode = shipTo.StateCode;
                }
            }
            else
            {
                shippedToStateCode = stateCode;
            }
            var quantity = TotalQuantity;
            string unit = null;
            // The unit printed for the whole invoice is taken from the first body row only.
            if (TransactionBody != null && TransactionBody.FirstOrDefault() != null)
            {
                unit = TransactionBody.FirstOrDefault().Unit;
            }


            // A header font size that isn't a number becomes 0.
            decimal.TryParse(_headerFontSize, out decimal headerFont);

            // StoreGST is shown when the head is marked for GST or when ShowGSTNumberOnReceipt is
            // on, because && binds tighter than ||. The day, month and year digit fields are
            // characters 0–7 of Item.Head.Date.ToString() with hyphens removed, so which digit
            // each holds depends on the culture's date format. ShowCancel becomes "block" only for
            // cancelled invoices.
            return new InvoiceModel
            {
                ShowPreviousBalance = showPreviousBalance,
                ClientName = GetClientName(),
                ClientState = GetClientState(),
                ClientStateCode = stateCode,
                ClientGST = GetClientGST(),
                ClientAdhaarNumber = GetClientAdhaar(),
                ClientMobile = GetClientMobile(),
                ClientAddress = GetClientAddress(),
                ClientPincode = GetClientPinCode(),
                ClientLicenseNumber = GetClientLicenseNumber(),
                BankDetails = string.IsNullOrEmpty(Common.CommonInfo.BankAccountNumber) ? default(bool?) : true,

                BankName = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.BankName),
                BankAccountNumber = Common.CommonInfo.BankAccountNumber,
                BankIFSCCode = Common.CommonInfo.BankIFSCCode,
                BankBranch = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.BankBranch),
                PanCardNumber = Common.CommonInfo.StorePanCard,
                AccountHolderName = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.AccountHolderName),
                ValueOfGoods = FinalPrice.ToString(),

                InvoiceDate = Item.Head == null ? DateTime.Now.ToString("dd/MM/yyyy") : Item.Head.Date.ToString("dd/MM/yyyy"),
                InvoiceNumber = GetInvoiceNumber(),

                PurchaseInvoiceNumber = GetPurchaseInvoiceNumber(),
                StoreAddressLine1 = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreAddress),

                StoreEmail = Common.CommonInfo.StoreEmail,

                StoreName = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreName),
                StoreWebsite = Common.CommonInfo.StoreWebsite,
                StoreGST = ShowGSTNumberOnReceipt && !Item.Head.MarkForGST || Item.Head.MarkForGST ? Common.CommonInfo.GstNumber : "",
                StoreState = _commonFuncDI.ReplaceInvalidCharForXml(CommonFunc.GetStateNameByValue(Common.CommonInfo.StoreStateCode)),
                StoreStateCode = Common.CommonInfo.StoreStateCode,
                StoreMobileNumber = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreMobileNumber),
                StoreLicenseNumber = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreLicenseNumber),
                PlaceOfDispatch = Common.CommonInfo.StoreAddress + ", " + CommonFunc.GetStateNameByValue(Common.CommonInfo.StoreStateCode) + "-" + Common.CommonInfo.StorePincode,
                DueDate = Item.Head.DueDate == default(DateTime) ? "" : Item.Head.DueDate.ToString("dd/MM/yyyy"),

                Products = products,
                Total = _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.TotalPrice, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),

                GST = ShowGstTaxSlabColumnAndBottomTax ? _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.GST, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : _commonFuncDI.ConvertNumberToCurrency(decimal.Zero, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),

                IGST = ShowGstTaxSlabColumnAndBottomTax && (GstVisibility) == Visibility.Visible && _commonFuncDI.IsIGSTVisible(shippedToStateCode, Common.CommonInfo.StoreStateCode) ? _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.GST, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : _commonFuncDI.ConvertNumberToCurrency(decimal.Zero, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),

                SGST = ShowGstTaxSlabColumnAndBottomTax && (SgstVisibility) == Visibility.Visible ? _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.GST / 2, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : _commonFuncDI.ConvertNumberToCurrency(decimal.Zero, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),


                CGST = ShowGstTaxSlabColumnAndBottomTax && (CgstVisibility) == Visibility.Visible ? _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.GST / 2, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : _commonFuncDI.ConvertNumberToCurrency(decimal.Zero, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),

                CESS = ShowGstTaxSlabColumnAndBottomTax && (CESSVisibility) == Visibility.Visible ? _commonFuncDI.ConvertNumberToCurrency(Math.Round(CESS, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : _commonFuncDI.ConvertNumberToCurrency(decimal.Zero, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),

                TotalDiscount = _commonFuncDI.ConvertNumberToCurrency(Math.Round(TotalDiscount, 2), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                TotalDiscountInPercentage = Math.Round(TotalDiscountInPercentage, 2).ToString(),


                GrandTotal = _commonFuncDI.ConvertNumberToCurrency(grandTotal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                NonTaxableAmountTotal = _commonFuncDI.ConvertNumberToCurrency(NonTaxableAmountTotal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                Deposited = _commonFuncDI.ConvertNumberToCurrency(depositedAmountInDecimal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                Balance = _commonFuncDI.ConvertNumberToCurrency(finalBalanceInDecimal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                CurrentBalance = _commonFuncDI.ConvertNumberToCurrency(currentBalanceInDecimal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces),
                HSNCode = GetHSNCode(products),
                VehicleNumber = Item.Head.VehicleNumber,
                EWayBillNumber = Item.Head.EWayBillNumber,
                EWayBillDate = Item.Head.EwayBillDate.ToString(),
                ValidUpto = Item.Head.ValidUpto.GetValueOrDefault() == default(DateTime) ? "" : Item.Head.ValidUpto.Value.ToString("dd/MM/yyyy"),
                DocumentDate = Item.Head.EwayBillDate.ToString(),
                ReasonForTransportation = "Outward Supply",
                Mode = (Item.Head.ValidUpto.GetValueOrDefault() != default(DateTime)) ? "Road" : "",
                TransactionTypeForEWayBill = "Regular",
                AmountInWords = NumberToWords.ConvertAmount(Convert.ToDouble(Math.Round(grandTotal, 2))),
                AmountInWordsCurrentBalance = NumberToWords.ConvertAmount((double)currentBalanceInDecimal),
                Distance = Item.Head.Distance != null ? Item.Head.Distance.ToString() + CommonProperties.Kms : "",
                QRCodeImagePath = imagePath,
                QRCodeUPIPayment = imagePathUPIPayment,
                Description = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.Description),
                TotalQuantity = Convert.ToString(quantity),
                InvoiceType = (InvoiceType)Enum.Parse(typeof(InvoiceType), Item.Head.InvoiceType.ToString()),
                SlipType = GetSlipType(),
                PageWidth = pageWidth,
                PageHeight = products.Count < 10 ? "7" : (products.Count * 0.75).ToString(),
                TransactionType = Item.Head.TransactionType.ToString(),
                CESS1 = Math.Round(Item.Head.CESS1.GetValueOrDefault(), 2),
                CESS2 = Math.Round(Item.Head.CESS2.GetValueOrDefault(), 2),
                Insurance = Math.Round(Item.Head.InsuranceAmount.GetValueOrDefault(), 2),
                RoundOff = GetRoundOff(),
                PlaceOfSupply = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.PlaceOfSupply),

                OrderDate = Item.Head.OrderDate.GetValueOrDefault().ToString(Constants.DATE_FORMAT),
                DateAndTimeOfSupply = Item.Head.DateAndTimeOfSupply.GetValueOrDefault().ToString(Constants.DATE_FORMAT),
                Transporter = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.Transporter),
                TransporterId = Item.Head.TransporterId,
                ShippedToName = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.ShippedToName),
                DispatchFrom = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.DispatchFrom),
                ShippedToAddress = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.ShippedToAddress),
                PreviousBalance = previousBalanceInDecimal,
                FinalBalance = finalBalanceInDecimal,
                FinalBalanceAfterDeposit = finalBalanceAfterDepositInDecimal,
                StoreCity = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreCity),
                HSNCodes = hsnCodes,
                DayFirstDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[0].ToString(),
                DaySecondDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[1].ToString(),
                MonthFirstDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[2].ToString(),
                MonthSecondDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[3].ToString(),
                YearFirstDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[4].ToString(),
                YearSecondDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[5].ToString(),
                YearThirdDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[6].ToString(),
                YearFourthDigit = Item.Head.Date.ToString().Replace("-", "").ToCharArray()[7].ToString(),
                Unit = unit,
                StoreLogo = Common.CommonInfo.StoreLogo,
                StampLogo = Common.CommonInfo.StampLogo,

                TermsAndConditions = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.TermsAndConditions),
                ReferenceNumber = ShowReferenceNumber ? _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.ReferenceNumber) : null,
                ProductName = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.ProductName),
                UnitOfManufacture = Item.Head.UnitofManufacture.ToString(),
                PartB = Item.Head.ValidUpto.GetValueOrDefault() == default(DateTime) ? "" : "yes",
                FromToText = Item.Head.TransactionType == TransactionType.Purchase
                || Item.Head.TransactionType == TransactionType.SaleReturn
                || Item.Head.TransactionType == TransactionType.CreditNote ? "To" : "From",
                WorkOrderNumber = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.WorkOrderNumber),
                QRCodeGoogleReviewImagePath = imagePathGoogleReview,
                QRCodeMenuImagePath = imagePathMenu,
                CESS1_Text = CESS1_Text,
                AdCess_Text = AdCess_Text,
                CESS2_Text = CESS2_Text,
                Insurance_Text = Insurance_Text,
                ReferenceNumberText = ReferenceNumberText,
                WorkOrderNumberText = WorkOrderNumberText,
                VehicleNumberNumber = VehicleNumberNumber,
                TransporterText = TransporterText,
                ProductCode_Text = ProductCode_Text,
                Quantity_Text = Quantity_Text,
                Weight_Text = Weight_Text,
                Packing_Text = Packing_Text,
                Unit_Price_Text = Unit_Price_Text,
                NonTaxable_Price_Text = NonTaxable_Price_Text,
                NonTaxable_Amount_Text = NonTaxable_Amount_Text,
                Amount_Text = Amount_Text,
                ProductNameHeader = NameColumnHeaderText,
                ShipToNameText = ShipToNameText,
                ShipToAddressText = ShipToAddressText,
                DispatchFromText = DispatchFromText,
                WaterMarkText = _showWaterMark ? Common.CommonInfo.StoreName : CommonProperties.Cancelled,
                WaterMarkColor = "rgba(0, 0, 0, 0.06);",
                ShowCancel = Item.Head.IsCancelledInvoice.GetValueOrDefault() ? "block" : "none",
                HorizontalLine = _showHorizontalLine ? "1px solid #333" : "none",
                CopyText = copyText,
                ServicesTotal = ServicesTotal > decimal.Zero ? _commonFuncDI.ConvertNumberToCurrency(ServicesTotal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : null,
                ProductsTotal = ProductsTotal > decimal.Zero ? _commonFuncDI.ConvertNumberToCurrency(ProductsTotal, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : null,
                GSTOnServices = GSTOnServices > decimal.Zero ? _commonFuncDI.ConvertNumberToCurrency(GSTOnServices, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : null,
                GSTOnProducts = GSTOnProducts > decimal.Zero ? _commonFuncDI.ConvertNumberToCurrency(GSTOnProducts, Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces) : null,
                HeaderRight = _headerPosition == "Right" ? true : false,
                HeaderCenter = _headerPosition == "Center" ? true : false,
                BottomAD = _showBottomAD,
                GrossSale = grossAmount.ToString(),
                HeaderColor = _headerColor,
                HeaderFontSize = headerFont,
                TaxType = _taxTypeEnum,
                HSNWise = _taxTypeEnum == TaxTypeEnum.HSNWise,
                GSTTaxSlabWise = _taxTypeEnum == TaxTypeEnum.GSTSlabWise
            };
        }

        /// <summary>
        /// Returns the head's purchase invoice number, then the PInvoiceNumber property, and "0"
        /// only when there is no head.
        /// </summary>
        private string GetPurchaseInvoiceNumber()
        {
            if (Item.Head != null)
            {
                if (Item.Head.InvoiceNumber != null)
                {
                    return Item.Head.InvoiceNumber;
                }
                else
                {
                    return PInvoiceNumber;
                }
            }
            return "0";
        }

        /// <summary>
        /// Returns the head's receipt number, then the ReceiptNumber property, and "0" only when
        /// there is no head.
        /// </summary>
        private string GetInvoiceNumber()
        {
            if (Item.Head != null)
            {
                if (Item.Head.ReceiptNumber != null)
                {
                    return Item.Head.ReceiptNumber;
                }
                else
                {
                    return ReceiptNumber;
                }
            }
            return "0";
        }

        /// <summary>
        /// A known party supplies the Aadhaar number; otherwise the value stored on the head is
        /// used.
        /// </summary>
        private string GetClientAdhaar()
        {
            if (IsPartyExistInDatabase())
            {
                return Item.Partner != null ? Item.Partner.AdhaarNumber : SelectedPartner.AdhaarNumber;
            }
            else
            {
                return Item.Head.AdhaarNumber;
            }
        }
        /// <summary>
        /// Formats the head's round-off as an explicit sign followed by the currency text of its
        /// absolute value. A missing value counts as 0 and gets "+".
        /// </summary>
        private string GetRoundOff()
        {
            string roundOffValue = Item.Head.RoundOff.GetValueOrDefault().ToString();

            string sign = "+";
            // The sign is removed before formatting so the currency formatter sees only the
            // magnitude. Example: −0.40 becomes "-" plus the formatted 0.40, and 0.35 becomes "+"
            // plus the formatted 0.35.
            if (roundOffValue.StartsWith(CommonProperties.Minus))
            {
                sign = CommonProperties.Minus;
                roundOffValue = roundOffValue.Replace(CommonProperties.Minus, CommonProperties.Empty);
            }
            else if (roundOffValue.StartsWith(CommonProperties.Plus))
            {
                sign = CommonProperties.Plus;
                roundOffValue = roundOffValue.Replace(CommonProperties.Plus, CommonProperties.Empty);
            }


            // Convert.ToDecimal parses the unsigned text back into a number before formatting.
            return sign + _commonFuncDI.ConvertNumberToCurrency(Convert.ToDecimal(roundOffValue), Common.CommonInfo.CurrencyType, CommonProperties.DecimalPlaces);
        }
        /// <summary>
        /// The license number is printed only for a known party; walk-in parties get an empty
        /// string.
        /// </summary>
        private string GetClientLicenseNumber()
        {
            string clientLicenseNumber = "";
            if (IsPartyExistInDatabase())
            {
                clientLicenseNumber = Item.Partner != null ? Item.Partner.LicenseNumber : SelectedPartner.LicenseNumber;
                clientLicenseNumber = _commonFuncDI.ReplaceInvalidCharForXml(clientLicenseNumber);
                return clientLicenseNumber;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Pin code comes only from a known party; otherwise it is empty.
        /// </summary>
        private string GetClientPinCode()
        {
            if (IsPartyExistInDatabase())
            {
                return Item.Partner != null ? Item.Partner.Pincode : SelectedPartner.Pincode;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The address typed on the head wins over the party's stored address.
        /// </summary>
        private string GetClientAddress()
        {
            if (!string.IsNullOrEmpty(Item.Head.Address))
            {
                return _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.Address);
            }
            // With no party and an empty head address, the head's empty or null address is passed
            // through the XML escaper.
            if (Item.Partner == null && SelectedPartner == null)
            {
                return _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.Address);
            }
            else
            {
                return Item.Partner != null ? _commonFuncDI.ReplaceInvalidCharForXml(Item.Partner.Address) : _commonFuncDI.ReplaceInvalidCharForXml(SelectedPartner.Address);
            }
        }

        /// <summary>
        /// Phone comes from the known party when there is one, otherwise from the head.
        /// </summary>
        private string GetClientMobile()
        {
            if (IsPartyExistInDatabase())
            {
                return Item.Partner != null ? Item.Partner.Phone : SelectedPartner.Phone;
            }
            else
            {
                return Item.Head.PhoneNumber;
            }
        }

        /// <summary>
        /// GST number comes from the known party, otherwise from the head, with no XML escaping on
        /// either path.
        /// </summary>
        private string GetClientGST()
        {
            if (IsPartyExistInDatabase())
            {
                return Item.Partner != null ? Item.Partner.GSTNumber : SelectedPartner.GSTNumber;
            }
            return Item.Head.GSTNumber;
        }

        /// <summary>
        /// A party counts as known when either Item.Partner or SelectedPartner is set; the client
        /// helpers use this to choose between party data and head fields.
        /// </summary>
        private bool IsPartyExistInDatabase()
        {
            return Item.Partner != null || SelectedPartner != null;
        }

        /// <summary>
        /// A known party's state is already a name; for a head-only client the state code is turned
        /// into a name.
        /// </summary>
        private string GetClientState()
        {
            if (IsPartyExistInDatabase())
            {
                return Item.Partner != null ? _commonFuncDI.ReplaceInvalidCharForXml(Item.Partner.State) : _commonFuncDI.ReplaceInvalidCharForXml(SelectedPartner.State);
            }
            else
            {
                return CommonFunc.GetStateNameByValue(Item.Head.StateCode);
            }
        }

        /// <summary>
        /// Prefers Item.Partner, then SelectedPartner, then the head's PartyName; each is escaped
        /// for XML.
        /// </summary>
        private string GetClientName()
        {
            if (Item.Partner != null || SelectedPartner != null)
            {
                return Item.Partner != null ? _commonFuncDI.ReplaceInvalidCharForXml(Item.Partner.Name) : _commonFuncDI.ReplaceInvalidCharForXml(SelectedPartner.Name);
            }
            else
            {
                return _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.PartyName);
            }
        }

        /// <summary>
        /// Chooses the document title: Quotation, Tax Invoice or Invoice for Sale and Purchase
        /// (depending on MarkForGST), or the enum description for the other listed types.
        /// </summary>
        private string GetSlipType()
        {
            if (Item.Head.TransactionType == TransactionType.Quotation)
            {
                return CommonProperties.Quotation;
            }
            else if (Item.Head.TransactionType == TransactionType.Purchase || Item.Head.TransactionType == TransactionType.Sale)
            {
                // Only Sale and Purchase switch on MarkForGST.
                if (Item.Head.MarkForGST)
                {
                    return CommonProperties.TaxInvoice;
                }
                else
                {
                    return CommonProperties.Invoice;
                }
            }
            else if (Item.Head.TransactionType == TransactionType.SaleOrder || Item.Head.TransactionType == TransactionType.CreditNote
                                || Item.Head.TransactionType == TransactionType.DebitNote || Item.Head.TransactionType == TransactionType.SaleReturn
                                || Item.Head.TransactionType == TransactionType.PurchaseReturn || Item.Head.TransactionType == TransactionType.DeliveryChallan
                                || Item.Head.TransactionType == TransactionType.PerformaInvoice)
            {
                // Sale orders, notes, returns, delivery challans and performa invoices use the
                // description attached to their enum value.
                return CommonFunc.GetEnumDescription(Item.Head.TransactionType);
            }

            // Any transaction type not listed gets an empty title.
            return "";
        }

        /// <summary>
        /// Builds one summary string listing, for every product, its HSN code, name and quantity.
        /// </summary>
        private string GetHSNCode(List<Product> products)
        {
            var sbHSNCode = new StringBuilder();
            foreach (var product in products)
            {
                // Each product adds its HSN code, a hyphen constant, its name, then the quantity
                // in brackets followed by a comma. Blank padding rows add only the separator
                // characters.
                sbHSNCode.Append(product.HSNCode + CommonProperties.Hypen + product.Name + CommonProperties.OpenBracket + product.Quantity + CommonProperties.CloseBracketAndComma);
            }
            // Trimming the comma constant from both ends removes the separator left after the last
            // product.
            return sbHSNCode.ToString().Trim(CommonProperties.Comma);
        }

        /// <summary>
        /// Deletes the temp directory with everything in it, ignoring any failure such as a missing
        /// folder or a file that is in use.
        /// </summary>
        private void ClearDirectory(string tempPath)
        {
            try
            {
                // With recursive set to true, subfolders and files are removed as well;
                // GenerateInvoice writes the output file into this temp path afterwards.
                Directory.Delete(tempPath, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shared logger for the class, named after the declaring type; used for setting-read
        /// errors and output paths.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
