/*
 * Keeps the bindable show/hide flags, column widths, caption texts and print options of the
 * transaction editing screen, plus a command that tests e-way bill authentication. The values come
 * from an XML settings file whose name depends on the store type; inside it, one element, chosen
 * by the transaction type, holds this screen's options. ReadVisibility loads most flags and texts
 * from that element, and WidthRefresh then turns the current flags into column widths.
 * SetVisibility writes the custom CESS and description captions back into the same element.
 * ReadVisibilityForPrint reads the print template and print switches from the same file.
 */
using CommonLib;
using DataLayer;
using DevExpress.Mvvm;
using EntityLayer;
using log4net;
using DevExpress.Mvvm.Native;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using GSTRAPI.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Common;
using Aldavel.ViewModel.Tables.Edit;
using UnitOfWorkDemo.Core.Models;
using QuaraLix;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Aldavel.Model;
using Microsoft.Extensions.DependencyInjection;
using Aldavel.ViewModel;
using System.Data.Common;
using Aldavel.ViewModel.Tables.Edit;

using Microsoft.Extensions.Configuration;
using Autofac;
using Newtonsoft.Json.Linq;
using System.Security.AccessControl;
using System.ComponentModel.DataAnnotations;
using RestSharp;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json.Serialization;
using System.Windows.Automation.Peers;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : EditTransactionBaseViewModel, System.ComponentModel.INotifyDataErrorInfo, IDisposable
    {

        /// <summary>
        /// Set by ReadVisibility from the "ShowNonTaxableAmount" entry, false when the entry is
        /// missing. Like most flags here, it raises change notification through SetProperty, so a
        /// bound view follows later assignments.
        /// </summary>
        public bool ShowNonTaxableAmount
        {
            get { return _showNonTaxableAmount; }
            set { SetProperty<bool>(ref _showNonTaxableAmount, value, () => ShowNonTaxableAmount); }
        }
        public bool ShowProductCode
        {
            get { return _showProductCode; }
            set { SetProperty<bool>(ref _showProductCode, value, () => ShowProductCode); }
        }
        public bool ShowAmount
        {
            get { return _showAmount; }
            set { SetProperty<bool>(ref _showAmount, value, () => ShowAmount); }
        }
        /// <summary>
        /// ShowAmount5, ShowAmount12 and ShowAmount18 are read from their own entries in
        /// ReadVisibility, each false by default, while ShowAmount defaults to true.
        /// </summary>
        public bool ShowAmount5
        {
            get { return _showAmount5; }
            set { SetProperty<bool>(ref _showAmount5, value, () => ShowAmount5); }
        }
        public bool ShowAmount12
        {
            get { return _showAmount12; }
            set { SetProperty<bool>(ref _showAmount12, value, () => ShowAmount12); }
        }
        public bool ShowAmount18
        {
            get { return _showAmount18; }
            set { SetProperty<bool>(ref _showAmount18, value, () => ShowAmount18); }
        }
        public bool ShowSrNumber
        {
            get { return _showSrNumber; }
            set { SetProperty<bool>(ref _showSrNumber, value, () => ShowSrNumber); }
        }
        /// <summary>
        /// Its backing field is filled in ReadVisibility by bool.TryParse straight into the field,
        /// so that load raises no change notification; only later assignments through this setter
        /// do.
        /// </summary>
        public bool ShowLastSoldPrice
        {
            get { return _showLastSoldPrice; }
            set { SetProperty<bool>(ref _showLastSoldPrice, value, () => ShowLastSoldPrice); }
        }
        public bool ShowAveragePurchasePrice
        {
            get { return _showAveragePurchasePrice; }
            set { SetProperty<bool>(ref _showAveragePurchasePrice, value, () => ShowAveragePurchasePrice); }
        }
        /// <summary>
        /// The command is created on first read and then reused; its can-execute delegate returns
        /// true, so the bound control stays enabled. Assigning a new command replaces the cached
        /// one and notifies the view.
        /// </summary>
        public ICommand TesteWayBillAuthenticationCommand
        {
            get
            {
                if (_testeWayBillAuthenticationCommand == null)
                {
                    _testeWayBillAuthenticationCommand = new Red_Inventory_Management.Model.RelayCommand(DoeWayBillAuthenticate, b => { return true; });
                }
                return _testeWayBillAuthenticationCommand;
            }
            set { SetProperty<ICommand>(ref _testeWayBillAuthenticationCommand, value, () => TesteWayBillAuthenticationCommand); }
        }
        /// <summary>
        /// Calls the e-way bill authentication once and reports the result. No answer, or a
        /// status_cd of "0", is the failure path: for "0" the error is copied into a local response,
        /// and an error notification is shown. Any other result shows success.
        /// </summary>
        private void DoeWayBillAuthenticate(object obj)
        {
            GSTRAPI.Models.EWayBillResponse response = null;
            // A single call with no retry; the result decides which notification is shown.
            var resp = _authenticationAPI.Authenticate();
            if (resp == null)
            {
                NotificationProvider.Error(CommonInfo.Caption, "EWayBillAuthentication failed.");
                return;
            }
            if (resp?.status_cd == "0")
            {
                // The local response copies the error and status only for the failure path and is
                // not returned to the caller.
                response = new GSTRAPI.Models.EWayBillResponse();
                response.Error = resp.Error;
                response.status_cd = "0";
                new Aldavel.Model.ErrorCodes().GetErrorDescription(response.Error.Message);
                NotificationProvider.Error(CommonInfo.Caption, "EWayBillAuthentication failed.");
                return;
            }
            NotificationProvider.Info(CommonInfo.Caption, "EWayBillAuthentication successfull.");
        }
        /// <summary>
        /// Filled from the "ShowPlaceOfSupplyVisible" entry in ReadVisibility; the entry name
        /// differs from the property name, so a search for the property name alone will not find it
        /// in the settings file.
        /// </summary>
        public bool IsPlaceOfSupplyVisible
        {
            get { return _isPlaceOfSupplyVisible; }
            set { SetProperty<bool>(ref _isPlaceOfSupplyVisible, value, () => IsPlaceOfSupplyVisible); }
        }
        /// <summary>
        /// Read from the "ShowTransporter" entry, whose value attribute also supplies
        /// TransporterText; one element drives both the visibility and the caption.
        /// </summary>
        public bool IsTransporterVisible
        {
            get { return _isTransporterVisible; }
            set { SetProperty<bool>(ref _isTransporterVisible, value, () => IsTransporterVisible); }
        }
        public bool IsDateOfSupplyVisible
        {
            get { return _isDateOfSupplyVisible; }
            set { SetProperty<bool>(ref _isDateOfSupplyVisible, value, () => IsDateOfSupplyVisible); }
        }
        public bool IsOrderDateVisible
        {
            get { return _isOrderDateVisible; }
            set { SetProperty<bool>(ref _isOrderDateVisible, value, () => IsOrderDateVisible); }
        }
        /// <summary>
        /// E Way Number txt field
        /// </summary>
        public bool ShowEWayBillNumber
        {
            get { return _showEWayBillNumber; }
            set { SetProperty<bool>(ref _showEWayBillNumber, value, () => ShowEWayBillNumber); }
        }
        /// <summary>
        /// Also drives WidthExpiry in WidthRefresh; it is read from the "ShowExpiryDate" entry.
        /// </summary>
        public bool ShowExpiry
        {
            get { return _showExpiry; }
            set { SetProperty<bool>(ref _showExpiry, value, () => ShowExpiry); }
        }
        /// <summary>
        /// Mfg Datecolumn
        /// </summary>
        public bool ShowMFGDateColumn
        {
            get { return _showMFGDateColumn; }
            set { SetProperty<bool>(ref _showMFGDateColumn, value, () => ShowMFGDateColumn); }
        }
        /// <summary>
        /// Drives WidthPacking in WidthRefresh: AllWidth when true, 0 when false.
        /// </summary>
        public bool ShowPacking
        {
            get { return _showPacking; }
            set { SetProperty<bool>(ref _showPacking, value, () => ShowPacking); }
        }
        /// <summary>
        /// Besides WidthDiscount, this flag feeds ShowTotalDiscountOnBottom in ReadVisibility, so
        /// turning it on also turns on the bottom discount total at load time.
        /// </summary>
        public bool ShowDiscount
        {
            get { return _showDiscount; }
            set { SetProperty<bool>(ref _showDiscount, value, () => ShowDiscount); }
        }
        public bool ShowFree
        {
            get { return _showFree; }
            set { SetProperty<bool>(ref _showFree, value, () => ShowFree); }
        }
        public bool ShowAmountWithTax
        {
            get { return _showAmountWithTax; }
            set { SetProperty<bool>(ref _showAmountWithTax, value, () => ShowAmountWithTax); }
        }
        /// <summary>
        /// Backed by a field named _showGstGstTaxSlabColumn; WidthRefresh uses it to set WidthGst.
        /// ReadVisibility stores the "ShowGstTaxSlabColumn" setting in a separate default-value
        /// field instead of assigning this property.
        /// </summary>
        public bool ShowGstTaxSlabColumn
        {
            get { return _showGstGstTaxSlabColumn; }
            set { SetProperty<bool>(ref _showGstGstTaxSlabColumn, value, () => ShowGstTaxSlabColumn); }
        }
        public bool ShowCESS
        {
            get { return _showCESS; }
            set { SetProperty<bool>(ref _showCESS, value, () => ShowCESS); }
        }

        /// <summary>
        /// ShowCESS1 and ShowCESS2 also decide, in SetVisibility, whether their caption text is
        /// written back to the settings file. ShowCESS3 is read but never written back there.
        /// </summary>
        public bool ShowCESS1
        {
            get { return _showCESS1; }
            set { SetProperty<bool>(ref _showCESS1, value, () => ShowCESS1); }
        }
        public bool ShowCESS3
        {
            get { return _showCESS3; }
            set { SetProperty<bool>(ref _showCESS3, value, () => ShowCESS3); }
        }
        public bool ShowCESS2
        {
            get { return _showCESS2; }
            set { SetProperty<bool>(ref _showCESS2, value, () => ShowCESS2); }
        }
        /// <summary>
        /// Read before ShowTotalDiscountOnBottom is computed; changing it later does not update
        /// that derived flag.
        /// </summary>
        public bool ShowTotalDiscount
        {
            get { return _showTotalDiscount; }
            set { SetProperty<bool>(ref _showTotalDiscount, value, () => ShowTotalDiscount); }
        }

        /// <summary>
        /// Computed once in ReadVisibility as ShowTotalDiscount OR ShowDiscount; for example false
        /// and true gives true. It is not recomputed when either source flag changes afterwards.
        /// </summary>
        public bool ShowTotalDiscountOnBottom
        {
            get { return _showTotalDiscountOnBottom; }
            set { SetProperty<bool>(ref _showTotalDiscountOnBottom, value, () => ShowTotalDiscountOnBottom); }
        }
        public bool ShowInsurance
        {
            get { return _showInsurance; }
            set { SetProperty<bool>(ref _showInsurance, value, () => ShowInsurance); }
        }


        /// <summary>
        /// The Width properties are pixel widths set by WidthRefresh: AllWidth when the matching
        /// column flag is on, 0 when it is off. Setting a width directly is overwritten on the next
        /// refresh.
        /// </summary>
        public int WidthBatch
        {
            get { return _WidthBatch; }
            set { SetProperty<int>(ref _WidthBatch, value, () => WidthBatch); }
        }
        public int WidthGstPerItem
        {
            get { return _WidthGstPerItem; }
            set { SetProperty<int>(ref _WidthGstPerItem, value, () => WidthGstPerItem); }
        }

        public int WidthExpiry
        {
            get { return _WidthExpiry; }
            set { SetProperty<int>(ref _WidthExpiry, value, () => WidthExpiry); }
        }

        public int WidthPacking
        {
            get { return _WidthPacking; }
            set { SetProperty<int>(ref _WidthPacking, value, () => WidthPacking); }
        }
        public int WidthDiscount
        {
            get { return _WidthDiscount; }
            set { SetProperty<int>(ref _WidthDiscount, value, () => WidthDiscount); }
        }
        public int WidthFree
        {
            get { return _WidthFree; }
            set { SetProperty<int>(ref _WidthFree, value, () => WidthFree); }
        }

        public int WidthGst
        {
            get { return _WidthGst; }
            set { SetProperty<int>(ref _WidthGst, value, () => WidthGst); }
        }
        public int WidthDescription
        {
            get { return _WidthDescription; }
            set { SetProperty<int>(ref _WidthDescription, value, () => WidthDescription); }
        }

        /// <summary>
        /// Maps each column flag to a width in turn: batch, expiry, GST slab, free, discount, GST
        /// per item, packing and description. It reads flags only, so it must run after
        /// ReadVisibility or any flag change, or widths reflect stale flags. With AllWidth at 80
        /// and ShowFree false, WidthFree becomes 0 and WidthDiscount becomes 80 if ShowDiscount is
        /// true.
        /// </summary>
        public void WidthRefresh()
        {
            if (ShowBatch)
            {
                WidthBatch = AllWidth;
            }
            else
            {
                WidthBatch = 0;
            }

            if (ShowExpiry)
            {
                WidthExpiry = AllWidth;
            }
            else
            {
                WidthExpiry = 0;
            }

            if (ShowGstTaxSlabColumn)
            {
                WidthGst = AllWidth;
            }
            else
            {
                WidthGst = 0;
            }

            if (ShowFree)
            {
                WidthFree = AllWidth;
            }
            else
            {
                WidthFree = 0;
            }

            if (ShowDiscount)
            {
                WidthDiscount = AllWidth;
            }
            else
            {
                WidthDiscount = 0;
            }

            if (ShowGstPerItem)
            {
                WidthGstPerItem = AllWidth;
            }
            else
            {
                WidthGstPerItem = 0;
            }
            if (ShowPacking)
            {
                WidthPacking = AllWidth;
            }
            else
            {
                WidthPacking = 0;
            }
            // The description width goes to WithDesciption, whose setter is private and which
            // raises no change notification, not to WidthDescription.
            if (ShowDescription)
            {
                WithDesciption = AllWidth;
            }
            else
            {
                WithDesciption = 0;
            }
        }



        public bool ShowBillWithGST
        {
            get { return _showBillWithGST; }
            set { SetProperty<bool>(ref _showBillWithGST, value, () => ShowBillWithGST); }
        }
        /// <summary>
        /// Every assignment also rewrites GstIncluded as "Yes" or "No", even when the value is
        /// unchanged and SetProperty raises no notification, so the two stay in step.
        /// </summary>
        public bool DefaultValueForBillWithGst
        {
            get { return _defaultValueForBillWithGst; }
            set
            {
                SetProperty<bool>(ref _defaultValueForBillWithGst, value, () => DefaultValueForBillWithGst);
                if (value)
                {
                    GstIncluded = "Yes";
                }
                else
                {
                    GstIncluded = "No";
                }
            }
        }
        public bool ShowAdCess
        {
            get { return _showAdCess; }
            set { SetProperty<bool>(ref _showAdCess, value, () => ShowAdCess); }
        }
        public bool ShowVehicleNumber
        {
            get { return _showVehicleNumber; }
            set { SetProperty<bool>(ref _showVehicleNumber, value, () => ShowVehicleNumber); }
        }
        public string TransporterText
        {
            get { return _transporterText; }
            set { SetProperty<string>(ref _transporterText, value, () => TransporterText); }
        }
        /// <summary>
        /// The setter stores the field directly without SetProperty, so assigning it raises no
        /// change notification; bindings see only the value present when they first read it.
        /// </summary>
        public bool ShowAmountAfterDiscount
        {
            get { return _showAmountAfterDiscount; }
            set { _showAmountAfterDiscount = value; }
        }

        /// <summary>
        /// Description column
        /// </summary>
        public bool ShowDescription
        {
            get { return _showDescription; }
            set { SetProperty<bool>(ref _showDescription, value, () => ShowDescription); }
        }
        public bool ShowDocument
        {
            get { return _showDocument; }
            set { SetProperty<bool>(ref _showDocument, value, () => ShowDocument); }
        }
        /// <summary>
        /// Read from the "ShowSecondPayment" entry near the end of ReadVisibility, false by
        /// default.
        /// </summary>
        public bool ShowSecondPayment
        {
            get { return _showSecondPayment; }
            set
            {

                SetProperty<bool>(ref _showSecondPayment, value, () => ShowSecondPayment);
            }
        }
        /// <summary>
        /// A list of flags exposed for binding; replacing the whole list notifies, but changing
        /// items inside it does not.
        /// </summary>
        public List<bool> Bools
        {
            get { return bools; }
            set { SetProperty<List<bool>>(ref bools, value, () => Bools); }
        }
        /// <summary>
        /// Written only by WidthRefresh, from ShowDescription and AllWidth.
        /// </summary>
        public int WithDesciption { get; private set; }

        public bool ShowReferenceNumber
        {
            get { return _showReferenceNumber; }
            set
            {

                SetProperty<bool>(ref _showReferenceNumber, value, () => ShowReferenceNumber);
            }
        }
        /// <summary>
        /// Holds the reference number itself; its caption comes separately from the
        /// "ShowReferenceNumber" entry's value attribute.
        /// </summary>
        public string ReferenceNumber
        {
            get { return _referenceNumber; }
            set
            {

                SetProperty<string>(ref _referenceNumber, value, () => ReferenceNumber);
            }
        }
        public bool ShowPartyName
        {
            get { return _showPartyName; }
            set { SetProperty<bool>(ref _showPartyName, value, () => ShowPartyName); }
        }
        /// <summary>
        /// Writes captions back into this transaction's element, creating the file's root content
        /// or the element when missing. It writes the CESS1, CESS2 and description texts only while
        /// their show flags are on, and saves only if at least one was written. With all three
        /// flags off, nothing changes on disk. The fromContrutor argument is not read here.
        /// </summary>
        private void SetVisibility(bool fromContrutor)
        {
            bool isModified = false;
            // The path joins the system folder and a file name chosen by store type, so each store
            // type keeps its own settings file.
            string destinationSettingFile = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);

            XmlDocument doc = null;
            doc = new XmlDocument();

            if (!File.Exists(destinationSettingFile))
            {
                // When the file does not exist yet, an empty Document root is made so the element
                // can be appended; the file is created on the first save.
                doc.LoadXml("<Document></Document>");
            }
            else
            {
                doc.Load(destinationSettingFile);
            }

            XmlNode node = null;
            string nodeName = _commonFuncDI.GetNodeName(this._transactionTypes, false, "");
            // The "//" XPath finds the element anywhere in the document, but a newly created one
            // is always appended directly under the root.
            node = doc.SelectSingleNode("//" + nodeName);
            if (node == null)
            {
                node = doc.CreateElement(nodeName);
                doc.DocumentElement.AppendChild(node);
            }
            if (this.ShowCESS1)
            {
                _commonFuncDI.SetAttributeValue(doc, node, "CESS1_Text", this._cess1_Text.ToString(), "value");
                isModified = true;
            }
            if (this.ShowCESS2)
            {
                _commonFuncDI.SetAttributeValue(doc, node, "CESS2_Text", this._cess2_Text.ToString(), "value");
                isModified = true;
            }
            if (this.ShowDescription)
            {
                _commonFuncDI.SetAttributeValue(doc, node, "DescriptionText", this._descriptionText.ToString(), "value");
                isModified = true;
            }

            // The save is skipped when nothing was written, so a screen with no custom captions
            // shown never creates the file.
            if (isModified)
            {
                doc.Save(destinationSettingFile);
            }
        }
        /// <summary>
        /// Loads nearly every option of this screen from its element in the settings file. If the
        /// file is missing it returns at once and every property keeps its current value; if the
        /// file exists but the element is missing, node is null and the local ReadeAttr calls
        /// return their defaults. Several entries are read more than once, and the later read wins.
        /// Call it before WidthRefresh, which depends on the flags set here.
        /// </summary>
        private void ReadVisibility(bool fromContrutor)
        {
            string destinationSettingFile = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(destinationSettingFile))
            {
                return;
            }

            System.Xml.XmlDocument doc0 = new System.Xml.XmlDocument();
            doc0.Load(destinationSettingFile);
            string nodeName = _commonFuncDI.GetNodeName(this._transactionTypes, false, "");
            XmlNode node = doc0.SelectSingleNode("//" + nodeName);
            ShowBatch = ReadeAttr(node, "ShowBatchNumber", false);
            ShowExpiry = ReadeAttr(node, "ShowExpiryDate", false);
            ShowMFGDateColumn = ReadeAttr(node, "ShowMFGDate", false);
            // These two values go into default-value fields rather than into ShowGstTaxSlabColumn
            // and ShowGstPerItem, so the visible columns change only where those fields are
            // applied.
            this._showGSTTaxSlabColumnDefaultValue = ReadeAttr(node, "ShowGstTaxSlabColumn", true);
            this._showGSTPerItemXmlDefaultValue = ReadeAttr(node, "ShowGstPerItem", true);
            // Only an admin gets the bill-with-GST switch from the file; a plain user gets the
            // switch hidden and DefaultValueForBillWithGst set to true, which also sets
            // GstIncluded to "Yes". Other roles leave both properties unchanged.
            if (CommonInfo.UserRole == RoleEnum.Admin)
            {

                ShowBillWithGST = ReadeAttr(node, "ShowGsttext", true);
                if (fromContrutor)
                {

                    // Set only when called from construction, and only true when the setting and
                    // the document header's MarkForGST are both true; for example setting true and
                    // MarkForGST false gives false and GstIncluded "No".
                    this.DefaultValueForBillWithGst = (ReadeAttr(node, "DefaultValueForBillWithGst", true) && this.Item.Head.MarkForGST);
                }

            }
            else if (CommonInfo.UserRole == RoleEnum.User)
            {
                DefaultValueForBillWithGst = true;
                ShowBillWithGST = false;
            }
            else if (CommonInfo.UserRole == RoleEnum.User)
            {
                DefaultValueForBillWithGst = false;
                ShowBillWithGST = false;
            }

            ShowFree = ReadeAttr(node, "ShowFree", false);
            ShowAmountWithTax = ReadeAttr(node, "ShowAmountWithTax", false);
            ShowProductCode = ReadeAttr(node, "ShowProductCode", false);
            ShowDiscount = ReadeAttr(node, "ShowDiscount", false);
            ShowPacking = ReadeAttr(node, "ShowPacking", false);
            ShowAdCess = ReadeAttr(node, "ShowAdCess", false);

            ShowDescription = ReadeAttr(node, "ShowDescription", false);
            ShowDocument = ReadeAttr(node, "ShowDocument", false);
            this.ShowHeaderDiscountType = this.ReadeAttr(node, "ShowHeaderDiscount", false);
            this.ShowMRP = this.ReadeAttr(node, "ShowMRP", true);
            this.ShowNetRate = this.ReadeAttr(node, "ShowNetRate", false);
            this.ShowRate = this.ReadeAttr(node, "Rate", true);
            this.ShowNonTaxableRateColumn = this.ReadeAttr(node, "ShowNonTaxableRate", false);
            this.ShowNonTaxableAmount = this.ReadeAttr(node, "ShowNonTaxableAmount", false);
            this.ShowAmount = this.ReadeAttr(node, "ShowAmount", true);
            this.ShowAmount5 = this.ReadeAttr(node, "ShowAmount5", false);
            this.ShowAmount12 = this.ReadeAttr(node, "ShowAmount12", false);
            this.ShowAmount18 = this.ReadeAttr(node, "ShowAmount18", false);
            this.ShowSrNumber = this.ReadeAttr(node, "ShowSrNumber", true);

            // On an imperial screen the shipped-to name and address default to visible when the
            // file has no entry; otherwise they default to hidden.
            bool imperialScreen = CommonLib.CommonFunc.IsImperialScreen();
            ShowShippedToName = this.ReadeAttr(node, "ShowShippedToName", imperialScreen);
            ShowShippedToAddress = this.ReadeAttr(node, "ShowShippedToAddress", imperialScreen);
            IsPlaceOfSupplyVisible = this.ReadeAttr(node, "ShowPlaceOfSupplyVisible", false);
            IsTransporterVisible = this.ReadeAttr(node, "ShowTransporter", false);
            this.IsOrderDateVisible = this.ReadeAttr(node, "ShowOrderDate", false);
            IsDateOfSupplyVisible = this.ReadeAttr(node, "ShowDateOfSupply", false);
            // Stored straight into the field, so no change notification is raised for it.
            _useLastPrice = ReadeAttr(node, "UseLastSoldPrice", false);
            // bool.TryParse leaves the field false when the text does not parse, so an empty or
            // misspelled value hides the last sold price column.
            var str = ReadeAttr(node, "ShowLastSoldPrice", "false", "value");
            bool.TryParse(str, out _showLastSoldPrice);

            var _str = ReadeAttr(node, "ShowAveragePrice", "false", "value"); ;
            bool.TryParse(_str, out _showAveragePurchasePrice);

            this.NameColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowProductName", "value", "Name");
            // The read-only flag comes from the IsReadOnly attribute of the same "ShowProductName"
            // element that supplies the name column caption.
            var _isReadOnly = _commonFuncDI.ReadeAttrAsStr(node, "ShowProductName", "IsReadOnly", false.ToString());
            if (_isReadOnly != null)
            {
                // Only "true" or "false", in any letter case, are converted; any other text leaves
                // NameColumnIsReadOnly unchanged, so Convert.ToBoolean never sees unparsable text
                // here.
                if (_isReadOnly.ToLower() == "true" || _isReadOnly.ToLower() == "false")
                {
                    this.NameColumnIsReadOnly = Convert.ToBoolean(_isReadOnly);
                }
            }
            this.QuantityColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowQuantity", "value", "Quantity");
            this.WeightColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowWeight", "value", "Weight");
            this.RateColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowPrice", "value", "Price");
            this.NonTaxableRateColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowNonTaxableRate", "value", "Non Taxable Rate");
            this.NonTaxableAmountColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(node, "ShowNonTaxableAmount", "value", "Non Taxable Amount");
            this.ShowUnit = this.ReadeAttr(node, "Unit", false);
            this.TransporterText = _commonFuncDI.ReadeAttrAsStr(node, "ShowTransporter", "value", "Transporter");
            this.ShowVehicleNumber = _commonFuncDI.ReadeAttr(node, "ShowVehicleNumber", false);
            this.ShowWorkOrderNumber = _commonFuncDI.ReadeAttr(node, "ShowWorkOrderNumber", false);
            ShowDueDate = _commonFuncDI.ReadeAttr(node, "ShowDueDate", false);

            // When the due date is shown, the saved header date is used if set, otherwise today's
            // date and time; when hidden, DueDate is reset to default(DateTime). For example a new
            // document with no saved due date gets DateTime.Now.
            if (ShowDueDate)
            {
                if (this.Item.Head.DueDate != default(DateTime))
                {
                    this.DueDate = this.Item.Head.DueDate;
                }
                else
                {
                    this.DueDate = DateTime.Now;
                }
            }
            else
            {
                this.DueDate = default(DateTime);
            }

            this.ShowCESS1 = _commonFuncDI.ReadeAttr(node, "ShowCess1", false);
            this.ShowCESS3 = _commonFuncDI.ReadeAttr(node, "ShowCess3", false);

            this.CESS1_Text = _commonFuncDI.ReadeAttrAsStr(node, "CESS1_Text", "value", "CESS1");
            this.CESS3_Text = _commonFuncDI.ReadeAttrAsStr(node, "CESS3_Text", "value", "CESS3");
            this.Description_Text = _commonFuncDI.ReadeAttrAsStr(node, "DescriptionText", "value", "Description");

            this.AdCess_Text = _commonFuncDI.ReadeAttrAsStr(node, "ADCESS_Text", "value", "ADCess");
            this.CESS2_Text = _commonFuncDI.ReadeAttrAsStr(node, "CESS2_Text", "value", "CESS2");
            this.Insurance_Text = _commonFuncDI.ReadeAttrAsStr(node, "Insurance_Text", "value", "Insurance");
            this.ShowCESS2 = _commonFuncDI.ReadeAttr(node, "ShowCess2", false);
            this.ShowTotalDiscount = _commonFuncDI.ReadeAttr(node, "ShowTotalDiscount", false);
            this.ShowAmountAfterDiscount = _commonFuncDI.ReadeAttr(node, "ShowAmountAfterDiscount", false);


            // Must follow the reads of ShowTotalDiscount and ShowDiscount, since it is derived
            // from both.
            this.ShowTotalDiscountOnBottom = ShowTotalDiscount || ShowDiscount;
            this.ShowInsurance = _commonFuncDI.ReadeAttr(node, "ShowInsurance", false);
            this.ShowPriceCategory = _commonFuncDI.ReadeAttr(node, "ShowPriceCategory", false);
            this.ShowReceiptNumber = _commonFuncDI.ReadeAttr(node, "ShowReceiptNumber", true);


            this.ShowShippedToName = _commonFuncDI.ReadeAttr(node, "ShowShippedToName", false);
            this.ShowDispatchFrom = _commonFuncDI.ReadeAttr(node, "ShowDispatchFrom", false);
            this.ShowReferenceNumber = _commonFuncDI.ReadeAttr(node, "ShowReferenceNumber", false);
            this.ReferenceText = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "value", "Reference");
            this.ShowFooter = _commonFuncDI.ReadeAttr(node, "ShowFooter", true);
            this.ShowPartyName = _commonFuncDI.ReadeAttr(node, "ShowPartyName", true);
            this.ShowComponentsOf = _commonFuncDI.ReadeAttr(node, "ShowComponentsOf", false);
            this.ShowUnitOfManufacture = _commonFuncDI.ReadeAttr(node, "ShowUnitOfManufacture", false);
            // The fallback is repeated below because the stored value may be empty; an empty
            // string becomes Cash as well.
            this.DefaultPaymentType = _commonFuncDI.ReadeAttrAsStr(node, "ShowPaymentType", "value", InvoiceType.Cash.ToString());
            if (string.IsNullOrEmpty(this.DefaultPaymentType))
            {
                this.DefaultPaymentType = InvoiceType.Cash.ToString();
            }
            this.DefaultHeaderDiscountType = _commonFuncDI.ReadeAttrAsStr(node, "ShowHeaderDiscount", "value", DiscountTypeEnum.Percentage.ToString());
            if (string.IsNullOrEmpty(this.DefaultHeaderDiscountType))
            {
                this.DefaultHeaderDiscountType = DiscountTypeEnum.Percentage.ToString();
            }
            // Amount discounts get the caption "Discount" and any other type, including the
            // Percentage default, gets "Discount %".
            if (_defaultHeaderDiscountType == DiscountTypeEnum.Amount.ToString())
            {
                this.DiscountText = "Discount";
            }
            else
            {
                this.DiscountText = "Discount %";
            }
            this.ShowPaymentType = _commonFuncDI.ReadeAttr(node, "ShowPaymentType", true);
            // The quantity default for new rows and the column caption both come from the
            // "ShowQuantity" element, from different attributes.
            this._defaultValueForQuantity = _commonFuncDI.ReadeAttrAsStr(node, "ShowQuantity", "DefaultValueForQuantity", "1");
            this.ShowHSNCodeColumn = _commonFuncDI.ReadeAttr(node, "ShowHsnCode", true);
            this.ShowQuantityColumn = this.ReadeAttr(node, "ShowQuantity", true);
            this.ShowWeightColumn = this.ReadeAttr(node, "ShowWeight", false);
            this.ShowEWayBillNumber = this.ReadeAttr(node, "EWayBill", false);
            string strRoundOffTotal = _commonFuncDI.ReadeAttrAsStr(node, "RoundOffTotal", "value", true.ToString());
            // The default text is "True", so a missing entry keeps total rounding on;
            // Convert.ToBoolean accepts "true" or "false" in any case.
            RoundOffTotal = Convert.ToBoolean(strRoundOffTotal);
            string strUseFirstProductDiscountForAll = _commonFuncDI.ReadeAttrAsStr(node, "UseFirstProductDiscountForAll", "value", true.ToString());
            UseFirstProductDiscountForAll = Convert.ToBoolean(strUseFirstProductDiscountForAll);

            // Round-off is always shown, whatever the file contains.
            ShowRoundOff = true;


            this.ShowProductCode = this.ReadeAttr(node, "ShowProductCode", false);
            this.ShowSecondPayment = this.ReadeAttr(node, "ShowSecondPayment", false);

            this.ReferenceNumberText = this.ReadeAttr(node, "ShowReferenceNumber", "Refrence", "value");
            this.WorkOrderNumberText = this.ReadeAttr(node, "ShowWorkOrderNumber", "Work Order Number", "value");
            this.VehicleNumberNumber = this.ReadeAttr(node, "ShowVehicleNumber", "Vehicle Number", "value");
            this.DispatchFromText = this.ReadeAttr(node, "ShowDispatchFrom", "Dispatch From", "value");
            this.ShipToNameText = this.ReadeAttr(node, "ShowShippedToName", "Ship To Name", "value");
            this.ShipToAddressText = this.ReadeAttr(node, "ShowShippedToAddress", "Ship To Address", "value");

            // With the per-transaction toggle shown, the document's own nullable choice wins and
            // null counts as false; otherwise the setting-wide value is used. For example toggle
            // shown and the choice null gives false even if the file says true.
            var useWeightForMultiplication = _commonFuncDI.ReadAttr(node, "UseWeightForMultiplication", "value", false);
            ShowUseWeightForMultiplication = _commonFuncDI.ReadAttr(node, "ShowUseWeightForMultiplication", "value", false);

            if (_showUseWeightForMultiplication)
            {
                UseWeightForMultiplication = _useWeightForMultiplicationPerTransaction.GetValueOrDefault();
            }
            else
            {
                UseWeightForMultiplication = useWeightForMultiplication;
            }

            this._defaultValueForDivideBy = _commonFuncDI.ReadeAttrAsStr(node, "ShowAmount", "Amount_Divide_By", "1");
            // int.TryParse yields 0 when the text is not a number, so a bad entry means zero
            // decimal places rather than the default 2.
            int.TryParse(_commonFuncDI.ReadeAttrAsStr(node, "DefaultValueForDecimalPlaces", "value", "2"), out _defaultValueForDecimalPlaces);

            // Duplicate permission is read from the ProductEdit element, not from this
            // transaction's element; unparsable text leaves it false.
            XmlNode node1 = doc0.SelectSingleNode("//ProductEdit");
            bool allowDuplicate = false;
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(node1, "AllowDuplicate", "value", "false"), out allowDuplicate);
            _allowDuplicate = allowDuplicate;


            bool newProductWithTax = false;
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(node, Constant.NEW_PRODUCT_WITH_TAX, "value", "false"), out newProductWithTax);
            _newProductWithTax = newProductWithTax;
        }

        /// <summary>
        /// Nullable so that an unset choice can be told apart from false. Unless _isInternalChange
        /// is set, a new value also sets UseWeightForMultiplication and is pushed into every row of
        /// TransactionBody, with null treated as false. Code that loads saved data should set
        /// _isInternalChange first so existing rows are not overwritten.
        /// </summary>
        public bool? UseWeightForMultiplicationPerTransaction
        {
            get { return _useWeightForMultiplicationPerTransaction; }
            set
            {
                SetProperty<bool?>(ref _useWeightForMultiplicationPerTransaction, value, () => UseWeightForMultiplicationPerTransaction);

                if (!this._isInternalChange)
                {
                    UseWeightForMultiplication = value.GetValueOrDefault();

                    this.TransactionBody.ForEach(x =>
                    {
                        x.UseWeightForMultiplication = value.GetValueOrDefault();
                    });
                }
            }
        }

        /// <summary>
        /// Read in ReadVisibility before UseWeightForMultiplication is chosen, and its backing
        /// field decides which source that choice comes from.
        /// </summary>
        public bool ShowUseWeightForMultiplication
        {
            get { return _showUseWeightForMultiplication; }
            set { SetProperty<bool>(ref _showUseWeightForMultiplication, value, () => ShowUseWeightForMultiplication); }
        }


        /// <summary>
        /// HSN Code column
        /// </summary>
        public bool ShowHSNCodeColumn
        {
            get { return _showHSNCodeColumn; }
            set { _showHSNCodeColumn = value; }
        }
        /// <summary>
        /// Quantity column
        /// </summary>
        public bool ShowQuantityColumn
        {
            get { return _showQuantityColumn; }
            set { _showQuantityColumn = value; }
        }
        /// <summary>
        /// Weight column
        /// </summary>
        public bool ShowWeightColumn
        {
            get { return _showWeightColumn; }
            set { _showWeightColumn = value; }
        }
        /// <summary>
        /// ServicesTotal and ProductsTotal notify on change; nothing in this part computes them.
        /// </summary>
        public decimal ServicesTotal
        {
            get { return _servicesTotal; }
            set { SetProperty<decimal>(ref _servicesTotal, value, () => ServicesTotal); }
        }
        public decimal ProductsTotal
        {
            get { return _productsTotal; }
            set { SetProperty<decimal>(ref _productsTotal, value, () => ProductsTotal); }
        }
        /// <summary>
        /// Loads the print settings for this transaction's element and returns early, with nothing
        /// changed, if the settings file is missing. The template comes from the file in
        /// single-user mode, or from stored transaction settings otherwise. Both fall back to the
        /// store type's default template when no name is found.
        /// </summary>
        private void ReadVisibilityForPrint()
        {
            string destinationSettingFile = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(destinationSettingFile))
            {
                return;
            }
            XmlDocument doc0 = new XmlDocument();
            doc0.Load(destinationSettingFile);
            string nodeName = _commonFuncDI.GetNodeName(this._transactionTypes, false, "");
            XmlNode node = doc0.SelectSingleNode("//" + nodeName);
            // "Other-2" is the fallback template. Medical stores use "Medical-2" instead.
            string defaultTemplate = "Other-2";
            if (CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Medical_Store))
            {
                defaultTemplate = "Medical-2";
            }
            string templateFolderName = null;
            // The comparison is against the exact text "false", so only that spelling selects the
            // file-based template path.
            if (_fileConfig.IsMultiUser == "false")
            {
                // Transaction types that share the sale or delivery challan template read the
                // attribute named for that type's template folder; any other type uses its own
                // folder name. For example on a medical store a sale with no stored value gets
                // "Medical-2".
                if (IsSaleTemplateApply(_transactionTypes))
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.Sale, false);
                    this._selectedTemplate = _commonFuncDI.ReadeAttrAsStr(node, templateFolderName, "value", defaultTemplate);
                }
                else if (IsDeliveryChallanTemplateApply(_transactionTypes))
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.DeliveryChallan, false);
                    this._selectedTemplate = _commonFuncDI.ReadeAttrAsStr(node, templateFolderName, "value", defaultTemplate);
                }
                else
                {
                    templateFolderName = _commonFuncDI.GetTemplateFolderName(this._transactionTypes, false);
                    this._selectedTemplate = _commonFuncDI.ReadeAttrAsStr(node, templateFolderName, "value", defaultTemplate);
                }
            }
            else
            {
                var _transactionSetting = _manageTrasactionSetting.GetTransactionSetting(CommonInfo.SelectedCompanyId, this._transactionTypes);
                this._selectedTemplate = _transactionSetting.Template;
            }
            // Covers a null template from either source, so _selectedTemplate is never null after
            // this step.
            if (this._selectedTemplate == null)
            {
                this._selectedTemplate = defaultTemplate;
            }
            string _newFormat = _commonFuncDI.ReadeAttrAsStr(node, templateFolderName, "NewFormat", "false");
            // Convert.ToBoolean accepts "true" or "false" in any case; the "NewFormat" attribute
            // sits on the same template element as the template name.
            this._useNewFormat = Convert.ToBoolean(_newFormat);
            this._showAmountInQRCode = _commonFuncDI.ReadAttr(node, "ShowAmountInQRCode", "value", true);

            string _convertHtmlToPDF = _commonFuncDI.ReadeAttrAsStr(node, "ConvertHtmlToPDF", "value", "true");
            // Only the text "true", in any case, turns HTML-to-PDF conversion on; any other text
            // turns it off, and a missing entry keeps it on.
            ConvertHtmlToPDF = _convertHtmlToPDF.ToLower() == "true" ? true : false;

            string _sendToPrintDirect = _commonFuncDI.ReadeAttrAsStr(node, "SendToPrintDirect", "value", "false");
            SendToPrintDirect = _sendToPrintDirect.ToLower() == "true" ? true : false;

            // Printing of the reference number comes from the visibilityForPrint attribute of the
            // "ShowReferenceNumber" element, separate from its on-screen visibility, and defaults
            // to printed.
            string refNumber = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "visibilityForPrint", "true");
            ShowReferenceForPrint = refNumber.ToLower() == "true" ? true : false;

        }

        public bool ShowReferenceForPrint
        {
            get { return _showReferenceForPrint; }
            set { _showReferenceForPrint = value; }
        }

        /// <summary>
        /// Looks up a child element by name under the given node and returns defaultValue when the
        /// node is null or the child is absent. When the child has a visibility attribute,
        /// Convert.ToBoolean parses it case-insensitively; text other than true or false throws
        /// FormatException. For example a child without a visibility attribute returns
        /// defaultValue, while a visibility value of "False" returns false.
        /// </summary>
        private bool ReadeAttr(XmlNode xnNodeSel, string name, bool defaultValue = true)
        {
            XmlNode xnSel1 = xnNodeSel?.SelectSingleNode(name);
            if (xnSel1 == null)
            {
                return defaultValue;
            }

            bool result = defaultValue;
            if (xnSel1.Attributes["visibility"] != null)
            {
                result = Convert.ToBoolean(xnSel1.Attributes["visibility"].Value);
            }
            return result;
        }
    }
}
