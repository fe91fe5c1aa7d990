/*
 * Edits per-transaction-type settings kept as attributes on one node of an XML settings file. The
 * constructor records the transaction type, sets MergeAllInvoicesInGSTReport to true and calls
 * ReadVisibility, which fills the properties from the node named for that type. Save calls
 * SetVisibility, which writes them back, creating the document root or node when absent, and then
 * tells the user to restart. Close makes the settings area visible again, then closes the window
 * it is given or sets CloseWindowFlag when given null. The label/value lists feed the choice
 * controls.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using BusinessLayer;
using EntityLayer;
using Red_Inventory_Management.Model;
using System.Xml;
using Aldavel.Model;
using Red_Inventory_Management.Notifications;
using System.Windows;

namespace Aldavel.ViewModel.Tables
{
    public class SettingTransactionViewModel : EditItemModel<ProductListEntity>
    {
        /// <summary>
        /// Both boolean values, offered as choices to bound controls.
        /// </summary>
        public List<bool> bools = new List<bool>() { true ,false };
        public List<bool> Bools
        {
            get => bools;
            set => SetProperty(ref bools, value);
        }
        private ICommonFuncDI _commonFuncDI;
        TransactionType _transactionType;
        /// <summary>
        /// Label/value pairs: "Show" maps to true and "Hide" to false; the Yes/No list below works
        /// the same way.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Show", true), new CustomList<string, bool>("Hide", false) };
        public List<CustomList<string, bool>> _customListYesNo = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Yes", true), new CustomList<string, bool>("No", false) };
        /// <summary>
        /// Choices for SortColumnName; the display text and the stored value are the same column
        /// name, "Date" or "ReceiptNumber".
        /// </summary>
        public List<CustomList<string, string>> _customListColumnNames = new List<CustomList<string, string>>() { new CustomList<string, string>("Date", "Date"), new CustomList<string, string>("ReceiptNumber", "ReceiptNumber") };

        /// <summary>
        /// The transaction type and _commonFuncDI are assigned before ReadVisibility because it
        /// needs both to find the file and the node. MergeAllInvoicesInGSTReport is set to true
        /// first, so it stays true when the file or node is missing.
        /// </summary>
        public SettingTransactionViewModel(ICommonFuncDI commonFuncDI, ProductListEntity item, bool newRecord, string itemName, TransactionType transactionType) : base(item, newRecord, itemName)
        {
            _transactionType = transactionType;
            MergeAllInvoicesInGSTReport = true;
            _commonFuncDI = commonFuncDI;
            ReadVisibility();
            // Collapsed while this editor is open; CloseFinally sets it back to Visible.
            SettingVisibility = Visibility.Collapsed;
        }
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }
        /// <summary>
        /// A non-null parameter is cast to a Window and closed, so it must be a Window; with null
        /// the view is asked to close through CloseWindowFlag. The result is always true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = Visibility.Visible;
            if (parameter != null)
            {
                ((System.Windows.Window)parameter).Close();
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }


        private bool _mergeAllInvoicesInGSTReport;
        public bool MergeAllInvoicesInGSTReport
        {
            get => _mergeAllInvoicesInGSTReport;
            set => SetProperty(ref _mergeAllInvoicesInGSTReport, value);
        }
        private bool _showTotalPrice;
        public bool ShowTotalPrice
        {
            get => _showTotalPrice;
            set => SetProperty(ref _showTotalPrice, value);
        }
        private bool _showReceiptNumber;
        public bool ShowReceiptNumber { get => _showReceiptNumber; set => SetProperty(ref _showReceiptNumber, value); }
        private string _sortColumnName;
        public string SortColumnName { get => _sortColumnName; set => SetProperty(ref _sortColumnName, value); }
        public List<CustomList<string, bool>> CustomListShowHide
        {
            get => _customListShowHide;
            set => SetProperty(ref _customListShowHide, value);
        }
        public List<CustomList<string, bool>> CustomListYesNo
        {
            get => _customListYesNo;
            set => SetProperty(ref _customListYesNo, value);
        }
        public List<CustomList<string, string>> CustomListColumnNames
        {
            get => _customListColumnNames;
            set => SetProperty(ref _customListColumnNames, value);
        }
        private void SetVisibility()
        {
            // The file name comes from GetSettingFileName for the current store type;
            // ReadVisibility builds the same path, so reads and writes use one file.
            string FilePath = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument xmlSetting = null;
            xmlSetting = new XmlDocument();
            // With no file yet, an empty Document root is used, so the node below can be appended
            // and the file is created on save.
            if (!System.IO.File.Exists(FilePath))
                xmlSetting.LoadXml("<Document></Document>");
            else
                xmlSetting.Load(FilePath);

            string transactionName = _commonFuncDI.GetNodeName(_transactionType, true);
            // The "//" XPath finds the first element with this name anywhere in the document; when
            // there is none, one is created under the root.
            XmlNode tagNode = xmlSetting.SelectSingleNode("//" + transactionName);
            if (tagNode == null)
            {
                tagNode = xmlSetting.CreateElement(transactionName);
                xmlSetting.DocumentElement.AppendChild(tagNode);
            }
            var templateFolderName =_commonFuncDI. GetTemplateFolderName(_transactionType);
            // Values are written as text through ToString, so the booleans are stored as "True" or
            // "False".
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "ShowTotalPrice", _showTotalPrice.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "ShowReceiptNumber", _showReceiptNumber.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "MergeAllInvoicesInGSTReport", _mergeAllInvoicesInGSTReport.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "SortColumnName", _sortColumnName.ToString(), "value");

            // The whole document is written back, replacing the file's previous contents.
            xmlSetting.Save(FilePath);
            // The user is told the saved values take effect only after a restart.
            NotificationProvider.Info(Common.CommonInfo.Caption, "To Apply setting please restart the application");
        }
        private void ReadVisibility()
        {
            string FilePath = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            // Set before the early returns, so SortColumnName is "Date" even when the file or node
            // is missing; ShowTotalPrice and ShowReceiptNumber then keep false.
            SortColumnName = "Date";
            if (!System.IO.File.Exists(FilePath))
                return;
            XmlDocument xmlSetting = new XmlDocument();
            xmlSetting.Load(FilePath);
            string transactionName = _commonFuncDI.GetNodeName(_transactionType, true);
            XmlNode tagNode = xmlSetting.SelectSingleNode("//" + transactionName);
            if (tagNode == null)
                return;
            // The third ReadeAttr argument for ShowTotalPrice comes from IsTotalPriceRequired for
            // this transaction type.
            bool isTotalPriceRequired = CommonAldavel.IsTotalPriceRequired(_transactionType);
            ShowTotalPrice = _commonFuncDI.ReadeAttr(tagNode, "ShowTotalPrice", isTotalPriceRequired);
            // The variable is reused: for ShowReceiptNumber the third argument is true only when
            // the transaction type is Sale.
            isTotalPriceRequired = _transactionType == TransactionType.Sale;
            ShowReceiptNumber = _commonFuncDI.ReadeAttr(tagNode, "ShowReceiptNumber", isTotalPriceRequired);
            var mergeAllInvoicesInGSTReportStr = _commonFuncDI.ReadeAttrAsStr(tagNode, "MergeAllInvoicesInGSTReport");
            // Compared case-insensitively with "true", so a stored "True" gives true and any other
            // text gives false.
            MergeAllInvoicesInGSTReport = mergeAllInvoicesInGSTReportStr.ToLower() == "true"? true: false;
            // Read from the "value" attribute, matching how SetVisibility writes it, with "Date"
            // passed as the last argument.
            SortColumnName = _commonFuncDI.ReadeAttrAsStr(tagNode, "SortColumnName", "value", "Date");
            
        }
        /// <summary>
        /// Writes the current values to the file; the parameter is not used and the result is
        /// always true.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();
            return true;
        }
        /// <summary>
        /// Performs no action and returns true.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

    }
}
