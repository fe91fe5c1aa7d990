/*
 * View model for a print-settings dialog that loads the print options of one transaction type from
 * an XML settings file into bindable properties and writes them back when the user saves. The
 * constructor creates the colour picker, calls ReadVisibility to fill the properties, and lists
 * each template subfolder as a selectable sample. Save calls SetVisibility, which rewrites the
 * file, and then closes the window. In multi-user mode the template, header colour and header font
 * size are also read from and sent to the shared per-company setting through
 * IManageTransactionSetting. The header colour is kept as a CSS hex string and mirrored into
 * ColorPickerVM, and the picker's colour is converted back to CSS form when saving.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Extensions.DependencyInjection;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using static Common.CommonInfo;
using Red_Inventory_Management.Model;
using Aldavel.ViewModel.CommonControls;
using System.Windows.Input;
using System.Windows.Media;
namespace Red_Inventory_Management.ViewModel
{
    public class SettingPrintViewModel : Red_Inventory_Management.Model.EditItemModel<ProductListEntity>
    {
        /// <summary>
        /// Injected services: the DI helper resolves file, node and folder names and reads and
        /// writes XML attributes; the file config gives the multi-user switch; the
        /// transaction-setting service reaches the shared settings; the service provider builds the
        /// sample selector.
        /// </summary>
        ICommonFuncDI _commonFuncDI;
        TransactionType _transactionType;
        IFileConfig _fileConfig;
        IManageTransactionSetting _manageTransactionSetting;
        IServiceProvider _serviceProvider;

        /// <summary>
        /// Backs the Bools property, giving bound pickers a true and a false entry to choose from.
        /// </summary>
        public List<bool> bools = new List<bool> { true, false };
        public string _selectedSample;
        public string _selectedHeaderPosition;
        public string _headerColor;
        public string _headerFontSize;
        public string _selectedTaxType;
		public bool _showAmountInQRCode;
		public bool _showBottomAD;
		public ObservableCollection<string> _samplesClc = new ObservableCollection<string>();
        public ObservableCollection<string> _headerPostionClc = new ObservableCollection<string>();
        public ObservableCollection<string> _taxTypeClc = new ObservableCollection<string>();
        private bool _showWaterMark;
        private string _searchKeyword;
        private bool _showHorizontalLine;

        /// <summary>
        /// Holds the colour the user edits. The HeaderColor setter writes into it, and
        /// SetVisibility reads the header colour back from it.
        /// </summary>
        public Aldavel.ViewModel.CommonControls.ColorPickerViewModel _colorPickerVM;
        public SettingPrintViewModel(
            IServiceProvider serviceProvider,
            ICommonFuncDI commonFuncDI,
            IFileConfig fileConfig,
            IManageTransactionSetting manageTransactionSetting,
            bool newRecord, string itemName, TransactionType transactionType) : base(null, newRecord, itemName)
        {
            _serviceProvider= serviceProvider;
            _transactionType = transactionType;
            _fileConfig = fileConfig;
            _commonFuncDI = commonFuncDI;
            _manageTransactionSetting = manageTransactionSetting;
			// This must come before ReadVisibility, because the HeaderColor setter that
			// ReadVisibility reaches writes ColorPickerVM.SelectedColor.
			ColorPickerVM = new Aldavel.ViewModel.CommonControls.ColorPickerViewModel();
			ReadVisibility();
            // The settings button stays hidden while this dialog is open, and CloseFinally shows
            // it again.
            this.SettingVisibility = Visibility.Hidden;

            string templateFolderName = _commonFuncDI.GetTemplateFolderName(transactionType);

            // Each subfolder of Templates/<folder for this transaction type> under the application
            // directory is one sample, named by its folder. Directory.GetDirectories throws if
            // that folder does not exist, so construction fails rather than showing an empty list.
            string[] dirs = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + @"Templates//" + templateFolderName);
            SamplesClc = new ObservableCollection<string>();

			foreach (string dir in dirs)
            {
                SamplesClc.Add(Path.GetFileName(dir));
            }
            HeaderPostionClc = new ObservableCollection<string>() { "Right", "Center" };
            // Tax type options are the description texts of TaxTypeEnum, not its member names.
            TaxTypeClc = CommonFunc.ConvertListToObservableCollection<string>(CommonFunc.GetEnumDescriptions(typeof(TaxTypeEnum)));
            ShowSampleSelector = new RelayCommand(ShowSample);
            HasMinimizeButton = false;
            NetRates = CommonFunc.GetEnumDescriptions(typeof(UnitPriceType));
        }
        /// <summary>
        /// Opens the sample selector as a modal dialog for the same transaction type. ShowDialog
        /// blocks until the dialog closes, and ReadVisibility then reloads every option from the
        /// settings so this dialog shows what is stored at that point.
        /// </summary>
        public void ShowSample(object parameter)
        {
            SampleBillSelectorViewModel selectSampleViewModel =
                   ActivatorUtilities.CreateInstance<SampleBillSelectorViewModel>(_serviceProvider, true, $"Sample Selector", _transactionType);
            var window = new EditItemWindow()
            {
                DataContext = selectSampleViewModel
            };
            Aldavel.ViewModel.CommonAldavel.TopMostWindow(window);
            window.ShowDialog();
            ReadVisibility();
        }
        public ICommand ShowSampleSelector { get; set; }
        public List<bool> Bools
        {
            get { return bools; }
            set { SetProperty(ref bools, value); }
        }
        public string SelectedSample
        {
            get
            {
                return _selectedSample;
            }
            set
            {
                SetProperty(ref _selectedSample, value);
            }
        }
        public string SelectedHeaderPosition
        {
            get
            {
                return _selectedHeaderPosition;
            }
            set
            {
                SetProperty(ref _selectedHeaderPosition, value);
            }
        }
        /// <summary>
        /// Stores the CSS-form hex string and pushes the same colour into the picker.
        /// </summary>
        public string HeaderColor
        {
            get
            {
                return _headerColor;
            }
            set
            {
                // CssToWpf turns "#1624EB" into "#FF1624EB", and a null value into that same
                // default. The alpha of an 8-digit value is replaced with FF, so "#1624EB80" also
                // becomes "#FF1624EB".
                string sColor = CssToWpf(value);
                // If CssToWpf rejects the value, or ColorConverter cannot parse it, an exception
                // is thrown here before SetProperty runs, so _headerColor keeps its old value.
                ColorPickerVM.SelectedColor = (Color)ColorConverter.ConvertFromString(sColor);
                SetProperty(ref _headerColor, value);
            }
        }
        public string HeaderFontSize
        {
            get
            {
                return _headerFontSize;
            }
            set
            {
                SetProperty(ref _headerFontSize, value);
            }
        }
        public string SelectedTaxType
        {
            get
            {
                return _selectedTaxType;
            }
            set
            {
                SetProperty(ref _selectedTaxType, value);
            }
        }
		public bool ShowAmountInQRCode
		{
			get
			{
				return _showAmountInQRCode;
			}
			set
			{
				SetProperty(ref _showAmountInQRCode, value);
			}
		}
		public bool ShowBottomAD
		{
			get
			{
				return _showBottomAD;
			}
			set
			{
				SetProperty(ref _showBottomAD, value);
			}
		}
		public ObservableCollection<string> SamplesClc
        {
            get { return _samplesClc; }
            set { SetProperty(ref _samplesClc, value); }
        }
        public ObservableCollection<string> HeaderPostionClc
        {
            get { return _headerPostionClc; }
            set { SetProperty(ref _headerPostionClc, value); }
        }
        public ObservableCollection<string> TaxTypeClc
        {
            get { return _taxTypeClc; }
            set { SetProperty(ref _taxTypeClc, value); }
        }

        public bool ShowWaterMark
        {
            get
            {
                return _showWaterMark;
            }
            set
            {
                SetProperty(ref _showWaterMark, value);
            }
        }
        public string SearchKeyword
        {
            get
            {
                return _searchKeyword;
            }
            set
            {
                SetProperty(ref _searchKeyword, value);
            }
        }
        public bool ShowHorizontalLine
        {
            get
            {
                return _showHorizontalLine;
            }
            set
            {
                SetProperty(ref _showHorizontalLine, value);
            }
        }
        bool _showReferenceNumber = true;
        public bool ShowReferenceNumber
        {
            get { return _showReferenceNumber; }
            set { SetProperty(ref _showReferenceNumber, value); }
        }
        /// <summary>
        /// Loads the saved print options for this store type and transaction type from the local
        /// settings file. If the file does not exist, every option gets its default below. In
        /// multi-user mode, the template, header font size and colour are first taken from the
        /// shared per-company setting.
        /// </summary>
        void ReadVisibility()
        {
            // The settings file name depends on the store type, and one file holds a node for each
            // transaction type.
            string settingPath = SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(StoreType);

            XmlDocument doc = new XmlDocument();
            // With no file, an empty root lets the reads below run. SelectSingleNode then finds
            // nothing, and each read falls back to its default.
            if (!File.Exists(settingPath))
            {
                doc.LoadXml("<Document></Document>");
            }
            else
            {
                doc.Load(settingPath);
            }

            // This is the default template when none is stored: "Medical-2" for a medical store
            // and "Other-2" for any other store type.
            string sampleName = "Other-2";
            if (StoreType == CommonLib.CommonFunc.GetEnumDescription(StoreTypes.Medical_Store))
            {
                sampleName = "Medical-2";
            }
            string nodeName = _commonFuncDI.GetNodeName(_transactionType);
            XmlNode node = doc.SelectSingleNode("//" + nodeName);
            string transactionTypeName = _commonFuncDI.GetTemplateFolderName(_transactionType);
            // Any value other than exactly "false" takes the shared-setting branch.
            if (_fileConfig.IsMultiUser == "false")
            {
                SelectedSample = _commonFuncDI.ReadeAttrAsStr(node, transactionTypeName, "value", sampleName);

            }
            else
            {
                //Get Sample Value From API.
                var setting = _manageTransactionSetting.GetTransactionSetting(Common.CommonInfo.SelectedCompanyId, _transactionType);
				// If the service returns no setting, all three values become null. A null colour
				// passes through CssToWpf's default, so the picker shows #FF1624EB while
				// _headerColor stays null.
				SelectedSample = setting?.Template;
				HeaderFontSize = setting?.HeaderFontSize.ToString();
				HeaderColor = setting?.HeaderColor;
				if (SelectedSample == null)
                {
                    SelectedSample = sampleName;
                }
            }

            string showPreviousBalanceStr = _commonFuncDI.ReadeAttrAsStr(node, transactionTypeName, "ShowPreviousBalance", true.ToString());
            // Convert.ToBoolean accepts "True" or "false" in any case and throws FormatException
            // on other text, so a hand-edited attribute such as "yes" stops the load here.
            this.ShowPreviousBalance = Convert.ToBoolean(showPreviousBalanceStr);

            string showGSTTaxSlabOnReceiptStr = _commonFuncDI.ReadeAttrAsStr(node, transactionTypeName, "ShowGSTTaxSlabColumnOnReceipt", true.ToString());
            this.ShowGSTTaxSlabOnReceipt = Convert.ToBoolean(showGSTTaxSlabOnReceiptStr);

            // PageWidth and the options below it are stored as a "value" attribute on their own
            // child element, not under the transaction-type element, so their defaults apply per
            // node.
            PageWidth = _commonFuncDI.ReadeAttrAsStr(node, "PageWidth", "value", "10");
            SelectedUnitPrice = _commonFuncDI.ReadeAttrAsStr(node, "UnitPriceColumn", "value", UnitPriceType.Rate.ToString());

            string convertHtmlToPDF= _commonFuncDI.ReadeAttrAsStr(node, "ConvertHtmlToPDF", "value", "true");
            // Unlike the Convert.ToBoolean reads, this comparison never throws: anything other
            // than "true", ignoring case, gives false.
            this.ConvertHtmlToPDF = convertHtmlToPDF.ToLower()=="true"?true:false;

           

            string sendToPrintDirect= _commonFuncDI.ReadeAttrAsStr(node, "SendToPrintDirect", "value", "false");
            this.SendToPrintDirect = sendToPrintDirect.ToLower() == "true" ? true : false;

			string newFormat = _commonFuncDI.ReadeAttrAsStr(node, transactionTypeName, "NewFormat", false.ToString());
			this.NewFormat = Convert.ToBoolean(newFormat);

			// This is the last fallback, for a sample that is still null after the reads above.
			if (SelectedSample == null)
                SelectedSample = "sample4";

            string GSTNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowGSTNumberOnReceipt", "value", true.ToString());
            this.ShowGSTNumber = Convert.ToBoolean(GSTNumber);

            string waterMark = _commonFuncDI.ReadeAttrAsStr(node, "ShowWaterMark", "value", true.ToString());
            ShowWaterMark = Convert.ToBoolean(waterMark);

            string horizontalLine = _commonFuncDI.ReadeAttrAsStr(node, "ShowHorizontalLine", "value", false.ToString());
            this.ShowHorizontalLine = Convert.ToBoolean(horizontalLine);
            

            string showRefNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "visibilityForPrint", true.ToString());
            // An empty attribute is skipped, so ShowReferenceNumber keeps its field default of
            // true.
            if (!string.IsNullOrEmpty(showRefNumber))
                this.ShowReferenceNumber = Convert.ToBoolean(showRefNumber);
            SelectedHeaderPosition = _commonFuncDI.ReadeAttrAsStr(node, "headerPosition", "value", "Right");

            // A value that fails to parse gives 0.
            string bodyFontSizeStr = _commonFuncDI.ReadeAttrAsStr(node, "BodyFontSize", "value", "12");
            decimal bodyFontSize = 0;
            // The text is parsed with the current culture's number format.
            decimal.TryParse(bodyFontSizeStr, out bodyFontSize);
            BodyFontSize = bodyFontSize;
           
            ShowAmountInQRCode = _commonFuncDI.ReadAttr(node, "ShowAmountInQRCode", "value",true);;
            ShowBottomAD = _commonFuncDI.ReadAttr(node, "ShowBottomAD", "value",true);
            SelectedTaxType = _commonFuncDI.ReadeAttrAsStr(node, "TaxType", "value", TaxTypeEnum.None.ToString());
            // These two reads run after the shared-setting branch, so in multi-user mode the
            // header colour and font size from the local file replace the ones taken from the
            // shared setting.
            this.HeaderColor = _commonFuncDI.ReadeAttrAsStr(node, "HeaderColor", "value", "#1624EB");
            this.HeaderFontSize = _commonFuncDI.ReadeAttrAsStr(node, "HeaderFontSzie", "value", "20");
        }
		public Aldavel.ViewModel.CommonControls.ColorPickerViewModel ColorPickerVM
		{
			get
			{
				return _colorPickerVM;
			}
			set
			{
				SetProperty(ref _colorPickerVM, value);
			}
		}
		/// <summary>
		/// Like NewFormat, ShowGSTTaxSlabOnReceipt and ShowGSTNumber, this setter assigns the field
		/// without going through SetProperty.
		/// </summary>
		private bool _showPreviousBalance;
        public bool ShowPreviousBalance
        {
            get { return _showPreviousBalance; }
            set { _showPreviousBalance = value; }
        }
        /// <summary>
        /// Reorders a WPF colour string from AARRGGBB to CSS RRGGBBAA. For example, "#FF1624EB"
        /// becomes "#1624EBFF". Input is uppercased after the leading '#' is removed, and a null,
        /// blank or non-8-character value throws.
        /// </summary>
        public string WpfToCss(string wpfHex)
        {
            if (string.IsNullOrWhiteSpace(wpfHex))
                throw new ArgumentNullException(nameof(wpfHex));

            wpfHex = wpfHex.TrimStart('#').ToUpper();

            // WPF: AARRGGBB (8 chars)
            if (wpfHex.Length != 8)
                throw new ArgumentException("WPF hex must be 8 characters (AARRGGBB)", nameof(wpfHex));

            string a = wpfHex.Substring(0, 2);
            string r = wpfHex.Substring(2, 2);
            string g = wpfHex.Substring(4, 2);
            string b = wpfHex.Substring(6, 2);

            // CSS #rrggbbaa format
            return $"#{r}{g}{b}{a}";
        }
        /// <summary>
        /// Converts a CSS hex colour to WPF AARRGGBB form with the alpha forced to FF. A null value
        /// gives the default #FF1624EB, while an empty or blank value throws. Only the length is
        /// checked, so non-hex characters pass through to the caller.
        /// </summary>
        public string CssToWpf(string cssHex)
        {
            if (cssHex == null)
                return "#FF1624EB";
            if (string.IsNullOrWhiteSpace(cssHex))
                throw new ArgumentNullException(nameof(cssHex));

            cssHex = cssHex.TrimStart('#').ToUpper();

            // CASE 1: 6 chars → #RRGGBB (No alpha) → assume FF
            if (cssHex.Length == 6)
            {
                return "#FF" + cssHex;
            }

            // CASE 2: 8 chars → #RRGGBBAA → alpha dropped, returned as opaque #FFRRGGBB
            if (cssHex.Length == 8)
            {
                string r = cssHex.Substring(0, 2);
                string g = cssHex.Substring(2, 2);
                string b = cssHex.Substring(4, 2);
                string a = "FF";

                return $"#{a}{r}{g}{b}";
            }

            throw new ArgumentException("CSS hex must be 6 or 8 characters", nameof(cssHex));
        }
		private bool _newFormat;
		public bool NewFormat
		{
			get { return _newFormat; }
			set { _newFormat = value; }
		}
		private bool _showGSTTaxSlabOnReceipt;
        public bool ShowGSTTaxSlabOnReceipt
        {
            get { return _showGSTTaxSlabOnReceipt; }
            set { _showGSTTaxSlabOnReceipt = value; }
        }
        private bool _showGSTNumber;
        public bool ShowGSTNumber
        {
            get { return _showGSTNumber; }
            set { _showGSTNumber = value; }
        }
        private string _pageWidth;
        /// <summary>
        /// Holds the page width as text. An entry that is not a valid decimal raises an error
        /// notification but is still stored, and SetVisibility writes it as entered.
        /// </summary>
        public string PageWidth
        {
            get { return _pageWidth; }
            set
            {
                decimal convertedValue;
                if (CommonFunc.IsValidDecimal(value, out convertedValue) == false)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter valid decimal value for Page Width.");
                }
                SetProperty(ref _pageWidth, value);
            }
        }
        private string _selectedUnitPrice;
        public string SelectedUnitPrice
        {
            get { return _selectedUnitPrice; }
            set
            {
                SetProperty(ref _selectedUnitPrice, value);
            }
        }
        private bool _convertHtmlToPDF;
        public bool ConvertHtmlToPDF
        {
            get { return _convertHtmlToPDF; }
            set { SetProperty(ref _convertHtmlToPDF, value); }
        }
        private bool _sendToPrintDirect;
        public bool SendToPrintDirect
        {
            get { return _sendToPrintDirect; }
            set { SetProperty(ref _sendToPrintDirect, value); }
        }
        private decimal _bodyFontSize;
        public decimal BodyFontSize
        {
            get { return _bodyFontSize; }
            set { SetProperty(ref _bodyFontSize, value); }
        }

        List<string> _netRates;

        /// <summary>
        /// Lists the description texts of UnitPriceType for the unit price column picker.
        /// </summary>
        public List<string> NetRates
        {
            get { return _netRates; }
            set
            { SetProperty(ref _netRates, value); }
        }
        /// <summary>
        /// Writes every option back to the settings file, creating the file's content from an empty
        /// root if the file does not exist. In multi-user mode it first updates or creates the
        /// shared setting for the selected company and transaction type. doc.Save replaces the
        /// whole file with the loaded document plus these changes.
        /// </summary>
        void SetVisibility()
        {
            string settingPath = SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(StoreType);

            XmlDocument doc = null;
            doc = new XmlDocument();
            if (!File.Exists(settingPath))
            {
                doc.LoadXml("<Document></Document>");
            }
            else
            {
                doc.Load(settingPath);
            }
            string nodeName = _commonFuncDI.GetNodeName(_transactionType);

            XmlNode node = doc.SelectSingleNode("//" + nodeName);
            // If the node for this transaction type is missing, it is appended under the root so
            // that the attribute writes below have a parent and the print reads them back.
            if (node == null)
            {
                node = doc.CreateElement(nodeName);
                doc.DocumentElement.AppendChild(node);
            }
            string transactionTypeName = _commonFuncDI.GetTemplateFolderName(_transactionType);
            if (_fileConfig.IsMultiUser == "false")
            {
                // The sample is written locally only in single-user mode. In multi-user mode it
                // goes to the shared setting instead.
                _commonFuncDI.SetAttributeValue(doc, node, transactionTypeName, _selectedSample, "value");
            }
            if (_fileConfig.IsMultiUser == "true")
            {
                // The picker's Color.ToString gives "#AARRGGBB", and WpfToCss turns it into
                // "#RRGGBBAA" before it is sent.
                this._headerColor = WpfToCss(this.ColorPickerVM.SelectedColor.ToString());
                var template = _manageTransactionSetting.GetTransactionSetting(Common.CommonInfo.SelectedCompanyId, _transactionType);
                // An existing setting with a non-empty Id is mapped to an update request.
                // Otherwise a new setting is posted with the invoice prefix and postfix constants.
                if (template != null && template.Id != Guid.Empty)
                {
                    var mapObject = _commonFuncDI.Map<TransactionSettingUpdate>(template);
                    mapObject.Template = _selectedSample;
                    mapObject.HeaderColor = _headerColor;
                    decimal hederFontSize = 0;
                    // A font size that does not parse is sent as 0 on this update path. For
                    // example, "abc" gives 0 here but 20 on the add path below.
                    decimal.TryParse(_headerFontSize, out hederFontSize);
                    mapObject.HeaderFontSize = hederFontSize;
                    _manageTransactionSetting.UpdateTransactionSetting(mapObject);
                }
                else
                {
                    decimal hederFontSize = 0;
                    TransactionSettingPost postData = new TransactionSettingPost()
                    {
                        CompanyId = Common.CommonInfo.SelectedCompanyId,
                        InvoicePrefix = INVOICE_PREFIX,
                        InvoicePostfix = INVOICE_POSTFIX,
                        Template = _selectedSample,
                        TransactionType = _transactionType,
                        HeaderColor=_headerColor,
                        HeaderFontSize = decimal.TryParse(_headerFontSize, out hederFontSize) ? hederFontSize : 20
                    };
                    _manageTransactionSetting.AddTransactionSetting(postData);
                }
            }
            // These three booleans are written as attributes on the transaction-type element, next
            // to the sample value, and ReadVisibility reads them back from there.
            _commonFuncDI.SetAttributeValue(doc, node, transactionTypeName, _showPreviousBalance.ToString(), "ShowPreviousBalance");
            _commonFuncDI.SetAttributeValue(doc, node, transactionTypeName, _newFormat.ToString(), "NewFormat");
            _commonFuncDI.SetAttributeValue(doc, node, transactionTypeName, _showGSTTaxSlabOnReceipt.ToString(), "ShowGSTTaxSlabColumnOnReceipt");
            // The string fields are dereferenced here with ToString(), so each one must be
            // non-null before saving. ReadVisibility fills them, with defaults when the settings
            // file or an option is missing.
            _commonFuncDI.SetAttributeValue(doc, node, "PageWidth", _pageWidth.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "PageWidth", _pageWidth.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "UnitPriceColumn", _selectedUnitPrice.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ConvertHtmlToPDF", _convertHtmlToPDF.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "SendToPrintDirect", _sendToPrintDirect.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowGSTNumberOnReceipt", _showGSTNumber.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowWaterMark", _showWaterMark.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowHorizontalLine", _showHorizontalLine.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowReferenceNumber", _showReferenceNumber.ToString(), "visibilityForPrint");
            _commonFuncDI.SetAttributeValue(doc, node, "headerPosition", _selectedHeaderPosition.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "BodyFontSize", _bodyFontSize.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowAmountInQRCode", _showAmountInQRCode.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowBottomAD", _showBottomAD.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "TaxType", _selectedTaxType.ToString(), "value");
            // The colour is converted from the picker again at this point, so the file gets the
            // picker's colour in both single-user and multi-user mode.
            this._headerColor= WpfToCss(this.ColorPickerVM.SelectedColor.ToString());
			_commonFuncDI.SetAttributeValue(doc, node, "HeaderColor", _headerColor.ToString(), "value");
			// The attribute name must match the one ReadVisibility reads, "HeaderFontSzie", or the
			// saved size will not load back.
			_commonFuncDI.SetAttributeValue(doc, node, "HeaderFontSzie", _headerFontSize.ToString(), "value");

			doc.Save(settingPath);

        }
        #region Close
        /// <summary>
        /// Every close, including the one after Save, goes through CloseFinally.
        /// </summary>
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }
        #endregion

        /// <summary>
        /// Display text paired with a bool, so a combo box can show Show or Hide while binding to
        /// true or false. CustomListYesNo does the same with Yes and No.
        /// </summary>
        public List<Aldavel.Model.CustomList<string, bool>> _customListShowHide = new List<Aldavel.Model.CustomList<string, bool>>
                {
                    new Aldavel.Model.CustomList<string, bool>("Show", true),
                    new Aldavel.Model.CustomList<string, bool>("Hide", false),
                };
        public List<Aldavel.Model.CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set
            {
                SetProperty(ref _customListShowHide, value);
            }
        }

        public List<Aldavel.Model.CustomList<string, bool>> _customListYesNo = new List<Aldavel.Model.CustomList<string, bool>>
                {
                    new Aldavel.Model.CustomList<string, bool>("Yes", true),
                    new Aldavel.Model.CustomList<string, bool>("No", false),
                };
        public List<Aldavel.Model.CustomList<string, bool>> CustomListYesNo
        {
            get { return _customListYesNo; }
            set
            {
                SetProperty(ref _customListYesNo, value);
            }
        }

        #region Private Methods
        /// <summary>
        /// Shows the settings button again. A non-null parameter is cast to Window and closed, so
        /// any other type throws InvalidCastException. With no window, CloseWindowFlag is set
        /// instead.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            this.SettingVisibility = Visibility.Visible;
            if (parameter != null)
            {
                ((Window)parameter).Close();
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }
        
        #endregion
        /// <summary>
        /// Shows the window passed in as a topmost modal dialog and blocks until it closes. With a
        /// null parameter nothing opens, and true is still returned.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window window = (Window)parameter;
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(window);
                window.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// The settings are written before closing, so an exception while saving leaves the dialog
        /// open.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();
            Close(parameter);
            return true;
        }
    }
}
