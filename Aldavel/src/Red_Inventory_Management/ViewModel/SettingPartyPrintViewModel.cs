/*
 * Backs a settings dialog for how documents of one transaction type are printed. The constructor
 * lists the template subfolders as sample choices, then loads stored values from an XML settings
 * file through ReadVisibility, which also pulls caption text via DefaultText. ShowSample opens a
 * sample picker and reloads the settings once it closes. Save writes the same keys back through
 * SetVisibility before closing, so each flag read in ReadVisibility has a matching write, while
 * the caption texts are only read. The settings file, node name and template folder all come from
 * _commonFuncDI, keyed by the transaction type held in _transactionType.
 */
using Autofac;
using CommonLib;
using EntityLayer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualBasic;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Aldavel.ViewModel;
using MessageBox = System.Windows.MessageBox;
using Model = Aldavel.Model;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Uses the edit-window plumbing from EditItemModel (SetProperty, Save, Close and OpenSetting
    /// hooks) but edits settings, passing null as the base's first constructor argument.
    /// </summary>
    internal class SettingPartyPrintViewModel: EditItemModel<ProductListEntity>
    {
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Selects the XML node and the template folder, and is passed on to the sample selector.
        /// </summary>
        private TransactionType _transactionType;
        private IServiceProvider _serviceProvider;

        public ICommand ShowSampleSelector { get; set; }
        /// <summary>
        /// Two-item true/false list for views that bind a choice to a plain bool.
        /// </summary>
        public List<bool> bools = new List<bool>() { true, false };
        public string _selectedSample;
        public List<bool> Bools
        {
            get { return bools; }
            set { SetProperty(ref bools, value); }
        }
        public string SelectedSample
        {
            get { return _selectedSample; }
            set { SetProperty(ref _selectedSample, value); }
        }
        public ObservableCollection<string> _samplesClc = new ObservableCollection<string>();
        public ObservableCollection<string> SamplesClc
        {
            get { return _samplesClc; }
            set { SetProperty(ref _samplesClc, value); }
        }
        /// <summary>
        /// Display text paired with its bool, so a combo box can show "Show"/"Hide" while binding
        /// the bool; _customListYesNo below does the same for "Yes"/"No".
        /// </summary>
        public List<Aldavel.Model.CustomList<string, bool>> _customListShowHide = new List<Aldavel.Model.CustomList<string, bool>>()
        {
            new ("Show",true),
            new ("Hide",false)
        };
        public List<Aldavel.Model.CustomList<string, bool>> _customListYesNo = new List<Aldavel.Model.CustomList<string, bool>>()
        {
            new ("Yes",true),
            new ("No",false)
        };


        /// <summary>
        /// _commonFuncDI must be assigned before FillSampleClc and ReadVisibility run, because both
        /// call it.
        /// </summary>
        public SettingPartyPrintViewModel(IServiceProvider serviceProvider, ICommonFuncDI commonFuncDI, bool newRecord, String itemName, TransactionType transactionType) : base(null, newRecord, itemName)
        {
            _serviceProvider = serviceProvider;
            _transactionType = transactionType;
            _commonFuncDI = commonFuncDI;

            FillSampleClc(transactionType);
            ReadVisibility();
            // Stays collapsed while the dialog is open; CloseFinally sets it back to Visible.
            SettingVisibility = Visibility.Collapsed;

            ShowSampleSelector = new RelayCommand(ShowSample);

            HasMinimizeButton = false;

            NetRates = CommonLib.CommonFunc.GetEnumDescriptions(typeof(UnitPriceType));
        }
        /// <summary>
        /// Sample names are the subfolder names under the application's Templates folder for this
        /// transaction type. Directory.GetDirectories throws if that folder does not exist, which
        /// would fail the constructor.
        /// </summary>
        private void FillSampleClc(TransactionType transactionType)
        {
            // Get All Directories Name

            String existingFolderName = _commonFuncDI.GetTemplateFolderName(transactionType, false);

            string[] directories = System.IO.Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + "Templates//" + existingFolderName);


            SamplesClc = new System.Collections.ObjectModel.ObservableCollection<String>();
            foreach (string samplePath in directories)
            {
                // GetFileName on a directory path returns its last segment, so
                // ".../Templates//X/Sample1" adds "Sample1".
                SamplesClc.Add(System.IO.Path.GetFileName(samplePath));
            }
        }
        public void ShowSample(object parameter)
        {
            // ActivatorUtilities resolves the remaining constructor parameters from
            // _serviceProvider and matches the three extra arguments by type.
            SampleBillSelectorViewModel model = ActivatorUtilities.CreateInstance<SampleBillSelectorViewModel>(_serviceProvider, new object[] { true, "Sample Selector", _transactionType });
            model.WindowState = WindowState.Maximized;
            EditItemWindow win = new EditItemWindow() { DataContext = model };

            Aldavel.ViewModel.CommonAldavel.TopMostWindow(win);
            win.ShowDialog();
            // Re-reads the settings after the modal dialog returns, so the properties reflect
            // whatever the file holds now.
            ReadVisibility();
        }

        /// <summary>
        /// Loads every print flag for _transactionType from the settings file into the bound
        /// properties. With no file it returns at once, leaving the fields at their defaults and
        /// SelectedSample unset.
        /// </summary>
        private void ReadVisibility()
        {
            string fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            if (!System.IO.File.Exists(fileName))
            {
                return;
            }
            var doc = new System.Xml.XmlDocument();
            doc.Load(fileName);
            String atrDefaultSelValue = "Sample3";
            String nodeName = _commonFuncDI.GetNodeName(_transactionType);
            System.Xml.XmlNode node = doc.SelectSingleNode("//" + nodeName);
            String existingFolderName = _commonFuncDI.GetTemplateFolderName(_transactionType, false);
            // The chosen sample is stored in the "value" attribute of an element named after the
            // template folder, the same element that carries NewFormat and ShowPreviousBalance.
            SelectedSample = _commonFuncDI.ReadeAttrAsStr(node, existingFolderName, "value", atrDefaultSelValue);

            PageWidth = _commonFuncDI.ReadeAttrAsStr(node, "PageWidth", "value", "10");

            String strConvertHtmlToPDF = _commonFuncDI.ReadeAttrAsStr(node, "ConvertHtmlToPDF", "value", "true");
            // A case-insensitive check, so "True" (as written by bool.ToString in SetVisibility)
            // and "true" both give true; anything else gives false.
            ConvertHtmlToPDF = strConvertHtmlToPDF.ToLower() == "true";

            String strSendToPrintDirect = _commonFuncDI.ReadeAttrAsStr(node, "SendToPrintDirect", "value", "false");
            SendToPrintDirect = strSendToPrintDirect.ToLower() == "true";
            
            String strNewFormat = _commonFuncDI.ReadeAttrAsStr(node, existingFolderName, "NewFormat", false.ToString());
            // Convert.ToBoolean also ignores case but throws FormatException for any text other
            // than true/false, unlike the ToLower comparisons above.
            NewFormat = System.Convert.ToBoolean(strNewFormat);

            String strPreviousBalance = _commonFuncDI.ReadeAttrAsStr(node, existingFolderName, "ShowPreviousBalance", true.ToString());
            ShowPreviousBalance = System.Convert.ToBoolean(strPreviousBalance);

            // The "visibility" attribute holds the flag, while the "value" attribute of the same
            // element holds the caption that DefaultText reads.
            String strWorkOrderNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowWorkOrderNumber", "visibility", false.ToString());
            ShowWorkOrderNumber = System.Convert.ToBoolean(strWorkOrderNumber);

            String strReference = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "visibility", false.ToString());
            ShowReference = System.Convert.ToBoolean(strReference);

            String strShipToName = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToName", "visibility", false.ToString());
            ShowShipToName = System.Convert.ToBoolean(strShipToName);

            String strShipToAddress = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToAddress", "visibility", false.ToString());
            ShowShipToAddress = System.Convert.ToBoolean(strShipToAddress);

            // Loads the file a second time to fill the caption texts.
            DefaultText();

            // Fallback when the attribute lookup yields null; it is skipped when the file is
            // missing because of the early return.
            if (SelectedSample == null)
            {
                SelectedSample = "Sample3";
            }
        }

        /// <summary>
        /// Fills the four caption strings, defaulting to built-in text when an attribute is absent.
        /// Returns without setting them when the file does not exist.
        /// </summary>
        private void DefaultText()
        {
            string fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            if (!System.IO.File.Exists(fileName))
            {
                return;
            }
            var doc = new System.Xml.XmlDocument();
            doc.Load(fileName);

            // Captions always come from the node for TransactionType.Payment, whatever
            // _transactionType is.
            String nodeName = _commonFuncDI.GetNodeName(TransactionType.Payment);
            System.Xml.XmlNode node = doc.SelectSingleNode("//" + nodeName);

            WorkOrderNumberText = _commonFuncDI.ReadeAttrAsStr(node, "ShowWorkOrderNumber", "value", "Work Order Number");
            ReferenceText = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "value", "Reference");
            ShipToNameText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToName", "value", "Ship to Name");
            ShipToAddressText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToAddress", "value", "Ship to Address");
        }

        #region Properties
            
        /// <summary>
        /// The plain caption-text setters below raise no change notification, so the view only
        /// reflects values that exist when it binds.
        /// </summary>
        private bool _showPreviousBalance;
        public bool ShowPreviousBalance
        {
            get
            {
                return _showPreviousBalance;
            }
            set
            {
                SetProperty(ref _showPreviousBalance, value);
            }
        }

        private bool _newFormat;
        public bool NewFormat
        {
            get
            {
                return _newFormat;
            }
            set
            {
                SetProperty(ref _newFormat, value);
            }
        }


        private string _workOrderNumberText;
        public string WorkOrderNumberText
        {
            get
            {
                return _workOrderNumberText;
            }
            set
            {
                _workOrderNumberText = value;
            }
        }
        private bool _showWorkOrderNumber;
        public bool ShowWorkOrderNumber
        {
            get { return _showWorkOrderNumber; }
            set { SetProperty(ref _showWorkOrderNumber, value); }
        }
        private string _referenceText;
        public string ReferenceText
        {
            get
            {
                return _referenceText;
            }
            set
            {
                _referenceText = value;
            }
        }
        private bool _showReference;
        public bool ShowReference
        {
            get { return _showReference; }
            set { SetProperty(ref _showReference, value); }
        }
        private string _shipToNameText;
        public string ShipToNameText
        {
            get
            {
                return _shipToNameText;
            }
            set
            {
                _shipToNameText = value;
            }
        }
        private bool _showShipToName;
        public bool ShowShipToName
        {
            get { return _showShipToName; }
            set { SetProperty(ref _showShipToName, value); }
        }
        private string _shipToAddressText;
        public string ShipToAddressText
        {
            get
            {
                return _shipToAddressText;
            }
            set
            {
                _shipToAddressText = value;
            }
        }
        private bool _showShipToAddress;
        public bool ShowShipToAddress
        {
            get { return _showShipToAddress;  }
            set { SetProperty(ref _showShipToAddress, value); }
        }
        private string _dispatchFromText;
        public string DispatchFromText
        {
            get
            {
                return _dispatchFromText;
            }
            set
            {
                _dispatchFromText = value;
            }
        }
        private string _pageWidth;
        public string PageWidth
        {
            get { return _pageWidth; }
            // Invalid text raises an error notification, but the value is still assigned and can
            // later be written to the file by SetVisibility.
            set
            {
                if (!CommonLib.CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter valid decimal value for Page Width.");
                }
                SetProperty(ref _pageWidth, value);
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

        private List<string> _netRates;
        public List<string> NetRates
        {
            get { return _netRates; }
            set { SetProperty(ref _netRates, value); }
        }


        #endregion
        /// <summary>
        /// Writes the current properties back under the node for _transactionType, creating the
        /// file, the root and the node as needed. Attribute names and elements mirror those read in
        /// ReadVisibility, so "True"/"False" written here read back correctly.
        /// </summary>
        private void SetVisibility()
        {
            string fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            System.Xml.XmlDocument doc = null;
            doc = new System.Xml.XmlDocument();
            if (!System.IO.File.Exists(fileName))
            {
                // A missing file starts from an empty Document root so DocumentElement is non-null
                // when the node is appended.
                doc.LoadXml("<Document></Document>");
            }
            else
            {
                doc.Load(fileName);
            }

            string nodeName = _commonFuncDI.GetNodeName(this._transactionType);

            System.Xml.XmlNode node = doc.SelectSingleNode("//" + nodeName);

            // First save for this transaction type: the node is created and appended under the
            // root.
            if (node == null)
            {
                node = doc.CreateElement(nodeName);
                doc.DocumentElement.AppendChild(node);

            }

            String existingFolderName = _commonFuncDI.GetTemplateFolderName(_transactionType, false);
            _commonFuncDI.SetAttributeValue(doc, node, existingFolderName, this._selectedSample, "value");
            // ShowPreviousBalance is stored under the template-folder element and read back from
            // there in ReadVisibility.
            _commonFuncDI.SetAttributeValue(doc, node, existingFolderName, this._showPreviousBalance.ToString(), "ShowPreviousBalance");
            _commonFuncDI.SetAttributeValue(doc, node, existingFolderName, this._newFormat.ToString(), "NewFormat");
            
            // _pageWidth is null when no settings file existed at construction, so the
            // null-conditional passes null rather than throwing.
            _commonFuncDI.SetAttributeValue(doc, node, "PageWidth", this._pageWidth?.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "ConvertHtmlToPDF", this._convertHtmlToPDF.ToString(), "value");
            _commonFuncDI.SetAttributeValue(doc, node, "SendToPrintDirect", this._sendToPrintDirect.ToString(), "value");

            _commonFuncDI.SetAttributeValue(doc, node, "ShowWorkOrderNumber", this._showWorkOrderNumber.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowReferenceNumber", this._showReference.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowShippedToName", this._showShipToName.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(doc, node, "ShowShippedToAddress", this._showShipToAddress.ToString(), "visibility");

            // Saves the whole document, so other transaction types' nodes already in the file are
            // written back unchanged.
            doc.Save(fileName);
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }
        public List<Aldavel.Model.CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set { SetProperty(ref _customListShowHide, value); }
        }
        public List<Aldavel.Model.CustomList<string, bool>> CustomListYesNo
        {
            get { return _customListYesNo; }
            set { SetProperty(ref _customListYesNo, value); }
        }
        /// <summary>
        /// Closes a Window passed as the command parameter; without one it sets CloseWindowFlag.
        /// Always returns true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = Visibility.Visible;

            if (parameter != null)
            {
                ((Window)parameter).Close();
            }
            else
            {
                this.CloseWindowFlag = true;
            }

            return true;
        }

        /// <summary>
        /// Shows the passed window as a top-most modal dialog; a null parameter does nothing. The
        /// dialog result is ignored and true is returned.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window window = (Window)parameter;
                CommonAldavel.TopMostWindow(window);
                bool? isClosed = window.ShowDialog();
            }
            return true;

        }
        /// <summary>
        /// Persists before closing, so the file is already written when the window goes away; Close
        /// then runs CloseFinally.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();

            Close(parameter);
            return true;
        }
    }
}
