/*
 * Lets the user choose which partner fields are shown and stores each choice as a visibility
 * attribute in an XML settings file, picked by store type. The constructor keeps the commonFuncDI
 * service and clones the incoming partner. It may overwrite Item's State from the store's state
 * code, then calls ReadVisibility, which fills the Show* properties from the PartnerEdit element
 * or keeps their field defaults when the file or element is absent. Save calls SetVisibility,
 * which writes every flag back into that element, creating the file root or the element when
 * needed. It then closes through CloseFinally, which makes SettingVisibility visible again and
 * either closes the passed window or raises CloseWindowFlag.
 */
using CommonLib;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{
    internal class SettingEditPartnerViewModel : EditItemModel<PartnerEntity>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// // Business Logic Layer object for ICommonFunc Interface
        /// </summary>
        private ICommonFuncDI _commonFuncDI;

        /// <summary>
        /// Two label/value choices, "Show" paired with true and "Hide" with false, exposed through
        /// CustomListShowHide.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>
        {
            new CustomList<string, bool>("Show",true),
            new CustomList<string, bool>("Hide",false)
        };

        /// <summary>
        /// Partner entity to be used for editing partner
        /// </summary>
        private PartnerEntity _partnerEntity;

        // Property passed from SearchPartner Validation Rule to make binding force check.
        // For setting read only property for not to allow user to changed screen
        private string _searchKeyword;

        /// <summary>
        /// Starts false, unlike the other flags, and ReadVisibility also passes false as its
        /// default, so the document field stays hidden unless the file says otherwise.
        /// </summary>
        private bool _showDocument;

        /// <summary>
        /// Two-item list, true then false, exposed through Bools.
        /// </summary>
        public List<bool> bools = new List<bool>()
        {
            true,
            false,
        };

        /// <summary>
        /// These flags start true and keep that value when the settings file is missing, because
        /// ReadVisibility returns before assigning anything.
        /// </summary>
        private bool _showLicenseNumber = true;
        private bool _showDateOfBirth = true;
        private bool _showAnniversaryDate = true;
        private bool _showAddress = true;
        private bool _showPhoneNumber = true;
        private bool _showEmailAddress = true;
        private bool _showGstNumber = true;
        private bool _showState = true;
        private bool _showPincode = true;

        /// <summary>
        /// The base receives null as its fourth argument; this view model supplies its own Save,
        /// Close and OpenSetting overrides below.
        /// </summary>
        public SettingEditPartnerViewModel(PartnerEntity item, bool newRecord, string itemName, ICommonFuncDI commonFuncDI)
             : base(item, newRecord, itemName, null)
        {
            // Assigned first because both the Clone call and ReadVisibility go through this
            // service.
            this._commonFuncDI = commonFuncDI;
            // Create a copy to be used to after edit making transaction
            this._partnerEntity = this._commonFuncDI.Clone<PartnerEntity>(item);
            // When a store state code is configured, Item's State is replaced by the matching
            // state name for new and existing records alike; with no code, Item keeps its State.
            if (Common.CommonInfo.StoreStateCode != null)
            {
                Item.State = CommonFunc.GetStateNameByValue(Common.CommonInfo.StoreStateCode);
            }

            // Runs inside the constructor with no try/catch, so a malformed settings file makes
            // XmlDocument.Load throw to whoever creates this view model.
            this.ReadVisibility();
            // Collapsed while this screen is open; CloseFinally sets it back to Visible.
            SettingVisibility = Visibility.Collapsed;
            HasMinimizeButton = false;
        }

        public List<CustomList<string, bool>> CustomListShowHide
        {
            get
            {
                return this._customListShowHide;
            }

            set
            {
                SetProperty(ref this._customListShowHide, value, nameof(CustomListShowHide));
            }
        }

        public List<bool> Bools
        {
            get { return this.bools; }
            set { this.SetProperty(ref this.bools, value, nameof(Bools)); }
        }

        /// <summary>
        /// Overlays the Show* properties with values from the settings file; it goes through the
        /// property setters, so bound controls are notified of each change.
        /// </summary>
        private void ReadVisibility()
        {
            // Built the same way as in SetVisibility, so reading and saving use one file per store
            // type.
            string filePath = Common.CommonInfo.SystemFilePath + "//" + this._commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(filePath))
            {
                return;
            }

            XmlDocument xdDoc = new XmlDocument();
            xdDoc.Load(filePath);

            // The "//" XPath finds the first PartnerEdit element anywhere in the file; when there
            // is none this is null and ReadeAttr returns each default through its null-conditional
            // lookup.
            XmlNode xnPartnerEdit = xdDoc.SelectSingleNode("//PartnerEdit");
            this.ShowAddress = this.ReadeAttr(xnPartnerEdit, "ShowAddress", true);
            this.ShowLicenseNumber = this.ReadeAttr(xnPartnerEdit, "ShowLicenseNumber", true);
            this.ShowDateOfBirth = this.ReadeAttr(xnPartnerEdit, "ShowDateOfBirth", true);
            // The element name differs from the property: ShowAnniversaryDate is stored as
            // ShowDateOfAnniversary, and SetVisibility writes the same name.
            this.ShowAnniversaryDate = this.ReadeAttr(xnPartnerEdit, "ShowDateOfAnniversary", true);
            this.ShowPhoneNumber = this.ReadeAttr(xnPartnerEdit, "ShowPhoneNumber", true);
            this.ShowEmailAddress = this.ReadeAttr(xnPartnerEdit, "ShowEmailAddress", true);
            // ShowGstNumber is stored under the element name ShowGstTaxSlabColumn, matching what
            // SetVisibility writes.
            this.ShowGstNumber = this.ReadeAttr(xnPartnerEdit, "ShowGstTaxSlabColumn", true);
            this.ShowState = this.ReadeAttr(xnPartnerEdit, "ShowState", true);
            this.ShowPincode = this.ReadeAttr(xnPartnerEdit, "ShowPincode", true);
            this.ShowDocument = this.ReadeAttr(xnPartnerEdit, "ShowDocument", false);
        }

        /// <summary>
        /// Looks for a direct child element with the given name under the PartnerEdit node and
        /// parses its visibility attribute. For example, &lt;ShowState visibility="False"/&gt;
        /// yields false, while a missing ShowState child or a null node yields defaultValue.
        /// </summary>
        private bool ReadeAttr(XmlNode xnPartnerEdit, string name, bool defaultValue = true)
        {
            XmlNode xnCheck = xnPartnerEdit?.SelectSingleNode(name);
            if (xnCheck == null)
            {
                return defaultValue;
            }
            else
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, which is what
                // SetVisibility's bool.ToString writes; any other text throws FormatException.
                return Convert.ToBoolean(xnCheck.Attributes["visibility"].Value);
            }
        }

        /// <summary>
        /// Loads the existing file first, so content already in it is carried over when the
        /// document is saved back. Only when the file is absent does it start from an empty
        /// Document root.
        /// </summary>
        private void SetVisibility()
        {
            string filePath = Common.CommonInfo.SystemFilePath + "//" + this._commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument xdDoc = null;
            xdDoc = new XmlDocument();

            if (!File.Exists(filePath))
            {
                xdDoc.LoadXml("<Document></Document>");
            }
            else
            {
                xdDoc.Load(filePath);
            }

            XmlNode xnPartnerEdit = xdDoc.SelectSingleNode("//PartnerEdit");

            // A file written by another settings screen may lack PartnerEdit; the element is then
            // created under the root before the flags are written into it.
            if (xnPartnerEdit == null)
            {
                xnPartnerEdit = xdDoc.CreateElement("PartnerEdit");
                xdDoc.DocumentElement.AppendChild(xnPartnerEdit);
            }

            // Each flag is written with bool.ToString, giving "True" or "False", under the same
            // element names ReadVisibility reads back.
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowLicenseNumber", this._showLicenseNumber.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowDateOfBirth", this._showDateOfBirth.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowDateOfAnniversary", this._showAnniversaryDate.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowAddress", this._showAddress.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowPhoneNumber", this._showPhoneNumber.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowEmailAddress", this._showEmailAddress.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowGstTaxSlabColumn", this._showGstNumber.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowState", this._showState.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowPincode", this._showPincode.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartnerEdit, "ShowDocument", this._showDocument.ToString());
            // Rewrites the whole file from the in-memory document.
            xdDoc.Save(filePath);
        }

        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnPartnerEdit, string nodeName, string attributeValue)
        {
            XmlNode xn = xdDoc.SelectSingleNode("//" + nodeName);
            if (xn == null)
            {
                xn = xdDoc.CreateElement(nodeName);
                xnPartnerEdit.AppendChild(xn);
            }

            ((XmlElement)xn).SetAttribute("visibility", attributeValue);
        }

        public string SearchKeyword
        {
            get { return this._searchKeyword; }
            set { SetProperty(ref this._searchKeyword, value, nameof(SearchKeyword)); }
        }

        /// <summary>
        /// The parameter must be a Window, or the cast throws. The popup is made topmost and then
        /// shown modally, so this call returns only after it closes.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window winPopup = (Window)parameter;
                CommonAldavel.TopMostWindow(winPopup);
                winPopup.ShowDialog();
            }

            return true;
        }

        /// <summary>
        /// Writes the settings before closing; if SetVisibility throws, Close is not reached and
        /// the window stays open.
        /// </summary>
        protected override bool Save(object parameter)
        {
            this.SetVisibility();
            Close(parameter);
            return true;
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// With a Window parameter the window is closed directly; with null, CloseWindowFlag is
        /// raised instead. In both cases SettingVisibility is restored first.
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
                CloseWindowFlag = true;
            }

            return true;
        }

        public bool ShowLicenseNumber
        {
            get { return this._showLicenseNumber; }
            set { SetProperty(ref this._showLicenseNumber, value, nameof(ShowLicenseNumber)); }
        }

        public bool ShowDateOfBirth
        {
            get { return this._showDateOfBirth; }
            set { SetProperty(ref this._showDateOfBirth, value, nameof(ShowDateOfBirth)); }
        }

        public bool ShowAnniversaryDate
        {
            get { return this._showAnniversaryDate; }
            set { SetProperty(ref this._showAnniversaryDate, value, nameof(ShowAnniversaryDate)); }
        }

        public bool ShowDocument
        {
            get { return this._showDocument; }
            set { SetProperty(ref this._showDocument, value, nameof(ShowDocument)); }
        }

        public bool ShowAddress
        {
            get { return this._showAddress; }
            set { SetProperty(ref this._showAddress, value, nameof(ShowAddress)); }
        }

        public bool ShowPhoneNumber
        {
            get { return this._showPhoneNumber; }

            set { SetProperty(ref this._showPhoneNumber, value, nameof(ShowPhoneNumber)); }
        }

        public bool ShowEmailAddress
        {
            get { return this._showEmailAddress; }

            set { SetProperty(ref this._showEmailAddress, value, nameof(ShowEmailAddress)); }
        }

        public bool ShowGstNumber
        {
            get { return this._showGstNumber; }

            set { SetProperty(ref this._showGstNumber, value, nameof(ShowGstNumber)); }
        }

        public bool ShowState
        {
            get { return this._showState; }
            set { SetProperty(ref this._showState, value, nameof(ShowState)); }
        }

        public bool ShowPincode
        {
            get { return this._showPincode; }
            set { SetProperty(ref this._showPincode, value, nameof(ShowPincode)); }
        }
    }

}
