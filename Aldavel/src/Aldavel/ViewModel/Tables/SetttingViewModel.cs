/*
 * Edits application-wide settings kept on the Application node of common_setting.xml, plus the
 * entry-screen choice. The constructor fills Screens and calls Init, whose ReadVisibility assigns
 * each stored value through its property; the null old values let those first assignments pass
 * without saving, apart from the new-user path of ShowLoginScreenValue. Afterwards a setter that
 * changes its value calls Save, which rewrites the Application node through SetVisibility and
 * shows a notice. Changing SelectedEntryScreen also calls SetSettingXml, which writes
 * screen-specific settings to the store type's own file. ShowLoginScreenValue refuses to turn off
 * under the web database and may require a first admin user before turning on.
 */
using System.Reflection;
using log4net;
using System.Collections.Generic;
using CommonLib;
using Red_Inventory_Management.Model;
using System.Xml;
using Aldavel.Model;
using EntityLayer;
using Red_Inventory_Management.Notifications;
using BusinessLayer;
using Red_Inventory_Management.Views;
using Aldavel.ViewModel.Tables;
using Common;
using System;

namespace Aldavel.ViewModel.Tables
{


    public class SetttingViewModel : EditItemModel<PartnerEntity>
    {
        /// <summary>
        /// Logger named after this class, used by the login-screen setter.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger
    (MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both boolean values, offered as choices to bound controls.
        /// </summary>
        public List<bool> bools = new List<bool>() { true, false };
        public List<bool> Bools
        {
            get => bools;
            set => SetProperty(ref bools, value);
        }
        /// <summary>
        /// Filled in the constructor with the descriptions of the ScreenTypes values.
        /// </summary>
        public List<string> _screens = new List<string>();
        public List<string> Screens
        {
            get => _screens;
            set => SetProperty(ref _screens, value);
        }
        /// <summary>
        /// Label/value pairs: "Show" maps to true and "Hide" to false; the Yes/No list works the
        /// same way.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Show", true), new CustomList<string, bool>("Hide", false) };
        public List<CustomList<string, bool>> _customListYesNo = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Yes", true), new CustomList<string, bool>("No", false) };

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
        private string _selectedEntryScreen;
        public string SelectedEntryScreen
        {
            get => _selectedEntryScreen;
            // The first assignment, from ReadVisibility, has a null old value and saves nothing. A
            // later change first saves the Application node, including SCREEN_TYPE, and then calls
            // SetSettingXml with company id "0"; assigning the current screen again skips both.
            set
            {
                string oldScreenType = _selectedEntryScreen;
                SetProperty(ref _selectedEntryScreen, value);
                if (oldScreenType != null && oldScreenType != _selectedEntryScreen)
                {
                    Save("");
                    SetSettingXml("0");
                }
            }
        }
        /// <summary>
        /// Builds file names and reads and writes the XML attributes.
        /// </summary>
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Checks for and creates users when the login screen is turned on.
        /// </summary>
        private IManageLogin _manageLogin;

        /// <summary>
        /// Both services are stored before Init because ReadVisibility reads through _commonFuncDI
        /// and the login-screen setter it triggers uses _manageLogin. Screens is assigned through
        /// its field, so no change notification is raised.
        /// </summary>
        public SetttingViewModel(PartnerEntity item, bool newRecord, string itemName, ICommonFuncDI commonFuncDI, IManageLogin manageLogin) : base(item, newRecord, itemName)
        {
            _commonFuncDI = commonFuncDI;
            _manageLogin = manageLogin;
            _screens = CommonFunc.GetEnumDescriptions(typeof(ScreenTypes));
            Init();
        }
        public void Init()
        {
            ReadVisibility();
        }
        private bool? _isEveryCompanyHasSeparateCustomer;
        public bool? IsEveryCompanyHasSeparateCustomer
        {
            get => _isEveryCompanyHasSeparateCustomer;
            // Saves only when a non-null old value differs from the new one, so the first load is
            // not written back; the five setters below follow the same rule. When
            // common_setting.xml is missing the field stays null, so the first change made to it
            // is not saved by the setter.
            set
            {
                bool? oldVal = _isEveryCompanyHasSeparateCustomer;
                SetProperty(ref _isEveryCompanyHasSeparateCustomer, value);
                if (oldVal != null)
                {
                    if (oldVal != _isEveryCompanyHasSeparateCustomer)
                        Save("");
                }

            }
        }
        private bool? _isEveryCompanyHasSeparateParty;
        public bool? IsEveryCompanyHasSeparateParty
        {
            get => _isEveryCompanyHasSeparateParty;
            set
            {
                bool? oldVal = _isEveryCompanyHasSeparateParty;
                SetProperty(ref _isEveryCompanyHasSeparateParty, value);
                if (oldVal != null)
                {
                    if (oldVal != _isEveryCompanyHasSeparateParty)
                        Save("");
                }
            }
        }
        private bool? _isEveryCompanyHasSeparateProduct;
        public bool? IsEveryCompanyHasSeparateProduct
        {
            get => _isEveryCompanyHasSeparateProduct;
            set
            {
                bool? oldVal = _isEveryCompanyHasSeparateProduct;
                SetProperty(ref _isEveryCompanyHasSeparateProduct, value);
                if (oldVal != null)
                {
                    if (oldVal != _isEveryCompanyHasSeparateProduct)
                        Save("");
                }
            }
        }
        private bool? _isRemoveAd;
        public bool? IsRemoveAd
        {
            get => _isRemoveAd;
            set
            {
                bool? oldVal = _isRemoveAd;
                SetProperty(ref _isRemoveAd, value);
                if (oldVal != null)
                {
                    if (oldVal != _isRemoveAd)
                        Save("");
                }
            }
        }
        private bool? _selectedKeyboardBased;
        public bool? SelectedKeyboardBased
        {
            get => _selectedKeyboardBased;
            set
            {
                bool? oldVal = _selectedKeyboardBased;
                SetProperty(ref _selectedKeyboardBased, value);
                if (oldVal != null)
                {
                    if (oldVal != _selectedKeyboardBased)
                        Save("");
                }
            }
        }
        private bool? _selOnline;
        public bool? SelOnline
        {
            get => _selOnline;
            set
            {
                bool? oldVal = _selOnline;
                SetProperty(ref _selOnline, value);
                if (oldVal != null)
                {
                    if (oldVal != _selOnline)
                        Save("");
                }
            }
        }
        private bool? _showLoginScreenValue;
        public bool? ShowLoginScreenValue
        {
            get => _showLoginScreenValue;
            // Turning it off is refused with an error under the web database, leaving the value as
            // it was. Otherwise the value is stored, copied to CommonInfo.LoginScreen and saved
            // when it changed from a non-null value.
            set
            {
                bool? oldVal = _showLoginScreenValue;
                if (value == false)
                {
                    if (CommonBusniess.useWebDatabase)
                    {
                        NotificationProvider.Error("Action Not Allowed", "Login screen cannot be disabled when using web database.");
                        return;
                    }
                    else
                    {
                        SetProperty(ref _showLoginScreenValue, value);
                        CommonInfo.LoginScreen = (bool)value;
                        if (oldVal != null)
                        {
                            if (oldVal != _showLoginScreenValue)
                                Save("");
                        }
                    }
                }
                // Turning it on with an empty user table, outside testing, opens a dialog for a
                // first admin user; the value is kept only if the dialog returns true and a user
                // now exists. Trace: empty table and dialog cancelled, so the table is still
                // empty, the check below fails and the value stays unchanged.
                if (value == true)
                {
                    if (_manageLogin.IsEmptyUserDatabase() && !CommonInfo.IsTesting)
                    {
                        CommonInfo.LoginScreen = (bool)value;
                        log.Debug("User datatable is empty. => Opening new user window.");
                        NotificationProvider.Info("Welcome First User!", "Please, set a username and a password.");
                        NewUserWindow newUserWindow = new NewUserWindow(_manageLogin, showMobielNumber: false, isAdmin: true, "");
                        var dialogResult = newUserWindow.ShowDialog();
                        if (dialogResult == true)
                        {
                            if (_manageLogin.IsEmptyUserDatabase())
                            {
                                log.Debug("User wasn't added.");
                                return;
                            }
                            else
                            {
                                SetProperty(ref _showLoginScreenValue, value);
                                CommonInfo.LoginScreen = (bool)value;
                                if (oldVal != _showLoginScreenValue)
                                    Save("");
                            }
                        }
                    }
                    // With at least one user, including one just created, the value is stored and
                    // copied to CommonInfo.LoginScreen; during testing with no users it is left
                    // unchanged.
                    if (!_manageLogin.IsEmptyUserDatabase())
                    {
                        SetProperty(ref _showLoginScreenValue, value);
                        CommonInfo.LoginScreen = (bool)value;
                    }
                }

                // Same save rule as the other setters: only a change from a non-null old value is
                // written.
                if (oldVal != null)
                {
                    if (oldVal != _showLoginScreenValue)
                        Save("");
                }
            }
        }
        /// <summary>
        /// companyId is passed on to the screen-specific writers; the selected entry screen picks
        /// which writer runs.
        /// </summary>
        private void SetSettingXml(string companyId)
        {
            // Unlike the Application settings, these go to the file named for the current store
            // type.
            string FilePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            XmlDocument xmlSetting = null;
            xmlSetting = new XmlDocument();
            // With no file yet an empty Document root is used, and the file is created by the save
            // below.
            if (!System.IO.File.Exists(FilePath))
                xmlSetting.LoadXml("<Document></Document>");
            else
                xmlSetting.Load(FilePath);

            // Only Other_Store stores write extra settings: the Imperial screen through
            // ImperialSetting and the Common screen through OtherSetting.
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
            {
                if (_selectedEntryScreen == ScreenTypes.Imperial.ToString())
                {
                    var action = new ImperialSetting();
                    action.SaveDynamicXml(FilePath, xmlSetting, companyId);
                }

            }
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store))
            {
                if (_selectedEntryScreen == ScreenTypes.Common.ToString())
                {
                    var action = new OtherSetting();
                    action.SaveOtherXml(FilePath, xmlSetting, companyId);
                }
            }

            // CommonInfo.ScreenType follows the selected screen, and the file is saved even when
            // neither writer ran.
            CommonInfo.ScreenType = _selectedEntryScreen;
            xmlSetting.Save(FilePath);

        }
        /// <summary>
        /// Reads common_setting.xml; with no file every field stays null, so the setters treat the
        /// next change as a first assignment and do not save it.
        /// </summary>
        private void ReadVisibility()
        {
            string FilePath = CommonInfo.SystemFilePath + "//common_setting.xml";
            if (!System.IO.File.Exists(FilePath))
                return;
            XmlDocument xmlSetting = new XmlDocument();
            xmlSetting.Load(FilePath);
            // All values come from the Application element's "value" attributes; "true" is passed
            // as the last argument for the three separation flags and ShowBottomAD.
            XmlNode tagNode = xmlSetting.SelectSingleNode("//Application");
             var isEveryCompanyHasSeparatebalStrCustomer = _commonFuncDI.ReadeAttrAsStr(tagNode, "IsEveryCompanyHasSeparateCustomers", "value", "true");

            bool tempValue;
            // TryParse leaves tempValue false for text that is not a boolean, so unreadable text
            // reads as false.
            bool.TryParse(isEveryCompanyHasSeparatebalStrCustomer, out tempValue);
            IsEveryCompanyHasSeparateCustomer = tempValue;


            var isSeparatePartyForEveryCompanyStr = _commonFuncDI.ReadeAttrAsStr(tagNode, "IsSeparatePartyForEveryCompany", "value", "true");
            bool.TryParse(isSeparatePartyForEveryCompanyStr, out tempValue);
            IsEveryCompanyHasSeparateParty = tempValue;

            var isSeparateProductForEveryCompanyStr = _commonFuncDI.ReadeAttrAsStr(tagNode, "IsSeparateProductForEveryCompany", "value", "true");
            bool.TryParse(isSeparateProductForEveryCompanyStr, out tempValue);
            IsEveryCompanyHasSeparateProduct = tempValue;
            
            var isRemoveAdStr = _commonFuncDI.ReadeAttrAsStr(tagNode, "ShowBottomAD", "value", "true");
            // Convert.ToBoolean throws a FormatException for text that is not a boolean, unlike
            // the TryParse calls around it.
            IsRemoveAd = Convert.ToBoolean(isRemoveAdStr);
            // Assigned through the property; on this first load the old value is null, so neither
            // Save nor SetSettingXml runs.
            SelectedEntryScreen = _commonFuncDI.ReadeAttrAsStr(tagNode, "SCREEN_TYPE", "value", ScreenTypes.Common.ToString());
            CommonInfo.ScreenType = SelectedEntryScreen;

            var tempIsAutobackup = _commonFuncDI.ReadeAttrAsStr(tagNode, "ShowLoginScreen", "value", "false");
            // Without the web database the stored text is parsed, with false for unreadable text.
            // With it, only a stored "true" is assigned, because the setter would refuse false
            // with an error; otherwise the value stays null and SetVisibility leaves
            // ShowLoginScreen unwritten.
            if (!CommonBusniess.useWebDatabase)
            {
                tempValue = false;
                bool.TryParse(tempIsAutobackup, out tempValue);
                ShowLoginScreenValue = tempValue;
            }
            else if (tempIsAutobackup.ToLower() == "true")
            {
                ShowLoginScreenValue = Convert.ToBoolean(tempIsAutobackup);
            }

            // KeyboardBased and Online pass "false" as the last argument and read as false when
            // their text is not a boolean.
            tempValue = false;
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(tagNode, "KeyboardBased", "value", "false"), out tempValue);
            SelectedKeyboardBased = tempValue;

            tempValue = false;
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(tagNode, "Online", "value", "false"), out tempValue);
            SelOnline = tempValue;

        }
        /// <summary>
        /// Writes every setting back to the Application node, creating the document root and node
        /// when missing, then saves common_setting.xml.
        /// </summary>
        private void SetVisibility()
        {
            string FilePath = CommonInfo.SystemFilePath + "//common_setting.xml";
            XmlDocument xmlSetting = null;
            xmlSetting = new XmlDocument();
            if (!System.IO.File.Exists(FilePath))
                xmlSetting.LoadXml("<Document></Document>");
            else
                xmlSetting.Load(FilePath);
            XmlNode tagNode = xmlSetting.SelectSingleNode("//Application");
            if (tagNode == null)
            {
                tagNode = xmlSetting.CreateElement("Application");
                xmlSetting.DocumentElement.AppendChild(tagNode);
            }
            // A null flag is written as False, so a value never loaded becomes an explicit False.
            bool tempValue = _isEveryCompanyHasSeparateCustomer !=null && _isEveryCompanyHasSeparateCustomer.ToString() != "" && (bool)_isEveryCompanyHasSeparateCustomer;
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "IsEveryCompanyHasSeparateCustomers", tempValue.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "SCREEN_TYPE", _selectedEntryScreen, "value");
            // ShowLoginScreen is written only when the field holds a value; a null field, as left
            // by ReadVisibility under the web database, keeps what the file already has.
            if (_showLoginScreenValue is bool)
                _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "ShowLoginScreen", _showLoginScreenValue.ToString(), "value");
            // KeyboardBased is False only when the field is explicitly false: null gives True,
            // true gives True, false gives False.
            tempValue = !(_selectedKeyboardBased != null && _selectedKeyboardBased.ToString() != "" && _selectedKeyboardBased == false) && true;
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "KeyboardBased", tempValue.ToString(), "value");
            // Online is computed here as False for null, but the later write of Online from the
            // field replaces it.
            tempValue = SelOnline != null && SelOnline.ToString() != "" && (bool)_selOnline;
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "Online", tempValue.ToString(), "value");
            // Party and product flags follow the customer rule: null is written as False.
            tempValue = _isEveryCompanyHasSeparateParty != null && _isEveryCompanyHasSeparateParty.ToString() != "" && (bool)_isEveryCompanyHasSeparateParty;
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "IsSeparatePartyForEveryCompany", tempValue.ToString(), "value");
            tempValue = _isEveryCompanyHasSeparateProduct != null && _isEveryCompanyHasSeparateProduct.ToString() != "" && (bool)_isEveryCompanyHasSeparateProduct;
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "IsSeparateProductForEveryCompany", tempValue.ToString(), "value");

            // ShowBottomAD is written only when a value was loaded or set, so a null never
            // replaces the stored one.
            if (_isRemoveAd is bool)
                _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "ShowBottomAD", _isRemoveAd.ToString(), "value");
            // This second write of Online replaces the first; for a null field Nullable's ToString
            // gives an empty string, which is what gets stored.
            _commonFuncDI.SetAttributeValue(xmlSetting, tagNode, "Online", _selOnline.ToString(), "value");
            // The whole document is saved, replacing the file's previous contents.
            xmlSetting.Save(FilePath);

        }

        /// <summary>
        /// Called with "" by the setters as well as by the save command; the parameter is ignored
        /// and a success notice is shown each time.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();
            NotificationProvider.Info(CommonInfo.Caption, "Saved Successfully.");
            return true;
        }

        /// <summary>
        /// Performs no action and returns true.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }


        /// <summary>
        /// Returns true without closing or hiding anything.
        /// </summary>
        protected override bool Close(object parameter)
        {
            return true;
        }
    }
}
