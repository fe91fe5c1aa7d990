/*
 * Lets the user browse the template samples for one transaction type and preview each one as a
 * PDF. The constructor fills SamplesClc with the subfolder names of that type's template folder.
 * It then restores the saved choice, from the local XML settings file in single-user mode or from
 * the server transaction setting in multi-user mode. Setting SelectedSample finds that sample's
 * invoice.html and points PdfUrl at a PDF next to it, or at a cached PDF it generates under
 * SystemFilePath\SamplePDF. Next and Previous step through the list with wrap-around, and Save
 * writes the choice back to the same store before closing the window.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using Html2Pdf;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.ViewModel;
using Image = System.Drawing.Image;

namespace Red_Inventory_Management.ViewModel
{
     class SampleBillSelectorViewModel : EditItemModel<ProductListEntity>
    {
        /// <summary>
        /// The column and field Show flags below all start as true and raise change notifications
        /// through SetProperty for the bound view.
        /// </summary>
        private bool _showBatch = true;

        public bool ShowBatch
        {
            get { return _showBatch; }
            set { SetProperty(ref _showBatch, value); }
        }

        private bool _showGstPerItem = true;

        public bool ShowGstPerItem
        {
            get { return _showGstPerItem; }
            set { SetProperty(ref _showGstPerItem, value); }
        }

        private bool _showExpiry = true;

        public bool ShowExpiry
        {
            get { return _showExpiry; }
            set { SetProperty(ref _showExpiry, value); }
        }

        private bool _showPacking = true;

        public bool ShowPacking
        {
            get { return _showPacking; }
            set { SetProperty(ref _showPacking, value); }
        }

        private bool _showUnit = true;

        public bool ShowUnit
        {
            get { return _showUnit; }
            set { SetProperty(ref _showUnit, value); }
        }

        private bool _showDiscount = true;

        public bool ShowDiscount
        {
            get { return _showDiscount; }
            set { SetProperty(ref _showDiscount, value); }
        }

        private bool _showFree = true;

        public bool ShowFree
        {
            get { return _showFree; }
            set { SetProperty(ref _showFree, value); }
        }

        private bool _showGstTaxSlabcolumn = true;

        public bool ShowGstTaxSlabcolumn
        {
            get { return _showGstTaxSlabcolumn; }
            set { SetProperty(ref _showGstTaxSlabcolumn, value); }
        }

        private Uri _webBrowserSource;
        /// <summary>
        /// Unlike most of the Show flags, the two GST bill flags start as false.
        /// </summary>
        private bool _showBillWithGST=false;
        private bool _defaultValueForBillWithGst=false;
        private bool _showAdCess = true;
        private bool _showVehileNumber = true;
        private bool _showEWayBillNumber = true;
        private bool _showDescription = true;
        /// <summary>
        /// Starts as null, which UseLastSoldPrice treats as "not yet loaded".
        /// </summary>
        private bool? _useLastSoldPrice;

        private ICommonFuncDI _commonFuncDI;
        private TransactionType _transactionType;
        private IManageTransactionSetting _manageTransactionSetting;
        private IFileConfig _fileConfig;
      
        public Uri WebBrowserSource
        {
            get { return _webBrowserSource; }
            set
            {
                SetProperty(ref _webBrowserSource, value);
            }
        }
        public ICommand NextCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        /// <summary>
        /// Two-item true/false list for bound yes/no selectors.
        /// </summary>
        public List<bool> bools = new List<bool>() { true, false };

        public string _htmlPath = "Null.html";

        public bool ShowBillWithGST
        {
            get { return _showBillWithGST; }
            set { SetProperty(ref _showBillWithGST, value);
            }
        }

        public bool DefaultValueForBillWithGst
        {
            get { return _defaultValueForBillWithGst; }
            set { SetProperty(ref _defaultValueForBillWithGst, value); }
        }

        public bool ShowAdCESS
        {
            get { return _showAdCess; }
            set { SetProperty(ref _showAdCess, value); }
        }
        public bool ShowVehileNumber
        {
            get { return _showVehileNumber; }
            set { SetProperty(ref _showVehileNumber, value); }
        }

        public bool ShowEWayBillNumber
        {
            get { return _showEWayBillNumber; }
            set { SetProperty(ref _showEWayBillNumber, value); }
        }

        public bool ShowDescription
        {
            get { return _showDescription; }
            set { SetProperty(ref _showDescription, value); }
        }

        public bool? UseLastSoldPrice
        {
            get { return _useLastSoldPrice; }
            set { 
                // Shows the restart notice only for a real change from a non-null value. The first
                // assignment from null (null to true) is silent, a later true to false shows it,
                // and true to true does not.
                if(_useLastSoldPrice!=value && _useLastSoldPrice!=null)
                NotificationProvider.Info("Last Price ", "Plesae restart application to use Last Price.");
                SetProperty(ref _useLastSoldPrice, value); }
        }

        public string _selectedSample;

        /// <summary>
        /// Builds BaseDirectory + Templates\&lt;folderName&gt;\&lt;sample&gt;\invoice.html. For
        /// example, folder "InvoiceTemplates" and sample "sample2" give
        /// ...\Templates\InvoiceTemplates\sample2\invoice.html.
        /// </summary>
        public string TemplateFilePath(string SelectedSample= "sample1", string folderName = "InvoiceTemplates")
        {
            return (AppDomain.CurrentDomain.BaseDirectory +
                                   @"Templates\" + folderName + "\\" + SelectedSample + "\\invoice.html");
            

        }

        public List<bool> Bools
        {
            get { return bools; }
            set
            {
                SetProperty(ref bools, value);
            }
        }


        public string HtmlPath
        {
            get { return _htmlPath; }
            set
            {
                SetProperty(ref _htmlPath, value);
            }
        }



        public string SelectedSample
        {
            get { return _selectedSample; }
            set
            {
                SetProperty(ref _selectedSample, value);

                // The folder name depends on _transactionType and _commonFuncDI, so both must be
                // assigned before the first time this setter runs.
                string s = _commonFuncDI.GetTemplateFolderName(_transactionType, false);
                HtmlPath = TemplateFilePath(_selectedSample,s );

                // When the template HTML does not exist, HtmlPath still changes but PdfUrl keeps
                // its previous value.
                if (File.Exists(HtmlPath))
                {
                    UiServices.SetBusyState();
                    // A PDF stored next to the template's invoice.html is used as is.
                    string path = Path.ChangeExtension(HtmlPath, ".pdf");
                    if (File.Exists(path) == false)
                    {
                        var convetor = new GeneratePdf();

                        string commonPath = Path.Combine(CommonInfo.SystemFilePath, "SamplePDF");
                        if (!(Directory.Exists(commonPath)))
                            Directory.CreateDirectory(commonPath);

                        // folderName is the template folder and the file name is that folder
                        // followed directly by the sample folder. For
                        // ...\InvoiceTemplates\sample2\invoice.html the cached file is
                        // SamplePDF\InvoiceTemplatessample2.pdf.
                        var folderName = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(HtmlPath)));
                        path = Path.Combine(commonPath, folderName + Path.GetFileNameWithoutExtension(Path.GetDirectoryName(HtmlPath))) + ".pdf";


                        // The cache is filled once per sample and is not regenerated when the
                        // template changes later.
                        if (File.Exists(path) == false)
                            convetor.GenerateToPdf(HtmlPath, path);
                    }
                    PdfUrl = path;

                }
            }
        }

        /// <summary>
        /// Show/Hide display pairs that map to true/false for bound combo boxes.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Show", true), new CustomList<string, bool>("Hide", false) };
        public List<CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set { SetProperty(ref _customListShowHide, value);
            }
        }


        bool GeneratePDF(string htmlPath)
        {
            var convetor = new HtmlToPDFUsingChromeHeadLess();
            bool result = convetor.ConvertHtmlToPDF(htmlPath, Path.ChangeExtension(htmlPath,".pdf"));

            return result;
        }
        private string _pdfUrl;
        public string PdfUrl
        {
            get { return _pdfUrl; }
            set
            {
                SetProperty(ref _pdfUrl, value);
            }
        }

        public ObservableCollection<string> _samplesClc=new ObservableCollection<string>();

        public ObservableCollection<string> SamplesClc
        {
            get { return _samplesClc; }
            set { SetProperty(ref _samplesClc, value);
            }
        }

        /// <summary>
        /// The base call passes no item, only the new-record flag and item name; the other
        /// dependencies are stored here before ReadVisibility uses them.
        /// </summary>
        public SampleBillSelectorViewModel(ICommonFuncDI commonFuncDI, IManageTransactionSetting manageTransactionSetting, IFileConfig fileConfig,bool newRecord , string itemName, TransactionType transactionType) : base(null,  newRecord, itemName,null,null)
        {
            
            _transactionType = transactionType;
            _commonFuncDI = commonFuncDI;
            _manageTransactionSetting = manageTransactionSetting;
            _fileConfig = fileConfig;
            // Runs before SamplesClc is filled, so the restored sample may name a folder that is
            // not in the list; Next and Previous then find no match and do nothing.
            ReadVisibility();

            SettingVisibility= System.Windows.Visibility.Hidden;
             string templateFolderName=    _commonFuncDI.GetTemplateFolderName(transactionType, false);

             // Each subfolder of the type's template folder counts as one sample, listed by its
             // folder name only.
             string[] folders = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + "Templates//"+templateFolderName);

            SamplesClc = new ObservableCollection<string>();

            foreach (var folder in folders)
            {
                SamplesClc.Add(Path.GetFileName(folder));
            }

            NextCommand = new RelayCommand(Next);
            PreviousCommand = new RelayCommand(Previous);
            // The selector window is shown without a minimize button.
            HasMinimizeButton = false;
        }

        protected void Next(object parameter)
        {
            try {
                // Acts only when the command parameter's text equals the literal checked here; a
                // null parameter throws and ends in the error notification.
                if (parameter.ToString() == "sza")
                {

                    for (int i = 0; i < SamplesClc.Count; i++)
                    {
                        if (SamplesClc[i] == SelectedSample)
                        {
                            // Wraps around: with [sample1, sample2, sample3] and sample3 selected,
                            // the next one is sample1; with sample1 selected it is sample2.
                            if (i == SamplesClc.Count - 1)
                            {
                                SelectedSample = SamplesClc[0];
                                break;
                            }
                            else
                            {
                                SelectedSample = SamplesClc[i + 1];
                            }
                            break;
                        }
                    }
                }
            }catch (Exception ex)
            {
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }
        
        protected void Previous(object parameter)
        {
            try {
                if (parameter.ToString() == "sza")
                {
                    for (int i = 0; i < SamplesClc.Count; i++)
                    {
                        if (SamplesClc[i] == SelectedSample)
                        {
                            // Wraps backwards: with [sample1, sample2, sample3] and sample1
                            // selected, the previous one is sample3.
                            if (i == 0)
                            {
                                SelectedSample = SamplesClc[SamplesClc.Count - 1];

                            }
                            else
                            {
                                SelectedSample = SamplesClc[i - 1];
                            }
                            break;
                        }
                    }
                }
            }catch (Exception ex)
            {
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }
       
        /// <summary>
        /// Restores the saved sample for _transactionType. Because SelectedSample is assigned, the
        /// preview PDF is also produced or located as a side effect.
        /// </summary>
        private void ReadVisibility()
        {
           
            string FilePartnerEdit = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            // In single-user mode with no settings file the selection stays null and no preview is loaded.
            if (!File.Exists(FilePartnerEdit) && _fileConfig.IsMultiUser == "false")
                return;
            XmlDocument xdDoc = new XmlDocument();
            // In multi-user mode a missing file is replaced by an empty Document, since the value
            // comes from the server and the XML node is not used.
            if (File.Exists(FilePartnerEdit))
                xdDoc.Load(FilePartnerEdit);
            else
                xdDoc.LoadXml("<Document></Document>");
            string nodeName = _commonFuncDI.GetNodeName(_transactionType, false);
            

            XmlNode xnPartnerEdit = xdDoc.SelectSingleNode("//" + nodeName);
            // IsMultiUser is compared as text, so any value other than "false" takes the server
            // path.
            if (_fileConfig.IsMultiUser == "false")
            {

                string templateNode = _commonFuncDI.GetTemplateFolderName(_transactionType, false);
                // Reads the "value" attribute of the template-folder-named child under the
                // transaction type's node, with an empty string when it is absent.
                SelectedSample = _commonFuncDI.ReadeAttrAsStr(xnPartnerEdit, templateNode, "value", "");

            }
            else
            {
                TransactionSettingDetail transactionSettingDetail = _manageTransactionSetting.GetTransactionSetting(CommonInfo.SelectedCompanyId, _transactionType);
                // If the server has no setting for this company and type, the selection stays null.
                SelectedSample = transactionSettingDetail?.Template;
            }
            // Both the empty string from a missing attribute and null from the server fall back to
            // "sample1".
            if(string.IsNullOrEmpty(SelectedSample))
                SelectedSample = "sample1";

        }
        private bool ReadeAttr(XmlNode xnProductEdit, string name, bool defaultValue = true)
        {
            XmlNode xnRowEntry = xnProductEdit?.SelectSingleNode(name);

            if (xnRowEntry == null)
            {
                return defaultValue;
            }
            else
            {
                
                return Convert.ToBoolean( xnRowEntry.Attributes["visibility"].Value);
            }


        }

        /// <summary>
        /// Stores _selectedSample for the current transaction type. It loads the settings XML, or
        /// starts from an empty Document when the file is absent, and makes sure the type's node
        /// exists under the root so later reads find it.
        /// </summary>
        private void SetVisibility()
        {
            string filePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);

            XmlDocument xdDoc = null;
            xdDoc = new XmlDocument();
            if (!File.Exists(filePath))
            {
                xdDoc.LoadXml("<Document></Document>");
            }
            else
                xdDoc.Load(filePath);


            string nodeName = _commonFuncDI.GetNodeName(_transactionType, false);
            XmlNode xnProductEdit = xdDoc.SelectSingleNode("//" + nodeName);
            if (xnProductEdit == null)
            {
                xnProductEdit = xdDoc.CreateElement(nodeName);
                xdDoc.DocumentElement.AppendChild(xnProductEdit);
            }
            string nodeNameTemplate = _commonFuncDI.GetTemplateFolderName(_transactionType, false);
            

            // Single-user mode writes the sample into the "value" attribute of the template child
            // element in the XML.
            if (_fileConfig.IsMultiUser == "false")
            {
                _commonFuncDI.SetAttributeValue(xdDoc, xnProductEdit, nodeNameTemplate, _selectedSample, "value");
            }
            else
            {
                TransactionSettingDetail transactionSettingDetail = _manageTransactionSetting.GetTransactionSetting(CommonInfo.SelectedCompanyId, _transactionType);
                // A server setting with a non-empty Id is updated in place and only its Template
                // changes; otherwise a new setting is posted with the current company and invoice
                // prefix and postfix.
                if (transactionSettingDetail != null && transactionSettingDetail.Id != Guid.Empty)
                {
                    var model = _commonFuncDI.Map<TransactionSettingUpdate>(transactionSettingDetail);
                    model.Template = _selectedSample;
                    _manageTransactionSetting.UpdateTransactionSetting(model);
                }
                else
                {
                    var invSetPost = new TransactionSettingPost()
                    {
                        CompanyId = CommonInfo.SelectedCompanyId,
                        InvoicePrefix = CommonInfo.INVOICE_PREFIX,
                        InvoicePostfix = CommonInfo.INVOICE_POSTFIX,
                        Template = _selectedSample,
                        TransactionType = _transactionType
                    };
                    _manageTransactionSetting.AddTransactionSetting(invSetPost);
                }
            }

            // The XML file is written in both modes, so multi-user mode also creates or updates
            // it.
            xdDoc.Save(filePath);
        }
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnPartnerEdit, string nodeName, string attributeValue)
        {
            XmlNode xnRowEntry = xnPartnerEdit.SelectSingleNode(nodeName);
            if (xnRowEntry == null)
            {
                xnRowEntry = xdDoc.CreateElement(nodeName);
                xnPartnerEdit.AppendChild(xnRowEntry);
            }

            ((XmlElement)xnRowEntry).SetAttribute("visibility", attributeValue);
        }


        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Makes SettingVisibility visible again; the constructor hid it. When a Window is passed
        /// it is closed directly, otherwise CloseWindowFlag is raised for the view to act on. The
        /// parameter must be a Window or null.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = System.Windows.Visibility.Visible;
            if (parameter != null)
            {
                Window window = (Window)parameter;
                window.Close();
            }
            else
                CloseWindowFlag = true;//24/12/2021 SaleSetting Window not working Proper

            return true;
        }

        /// <summary>
        /// Shows the passed window as a topmost modal dialog; with no parameter it only returns
        /// true.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window window = (Window)parameter;

                CommonAldavel.TopMostWindow(window);
                window.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// Persists the selected sample before closing, so the window closes only after the write
        /// has succeeded.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();

            Close(parameter);

            return true;
        }
    }
}
