/*
 * Backs the company information editor. It loads one company record into bindable properties, lets
 * the user edit them, validates and saves them through the company manager, and copies the values
 * into the static CommonInfo store. Opening a record with an existing Id fills the properties
 * through OnEdit, which also publishes them to CommonInfo. Save builds an entity from the private
 * fields, creates or modifies the record, and writes a settings XML file for the store type only
 * when that file is missing; for a new company it also posts a login entry. Typing a new GST
 * number starts a lookup that prefills name, address, pincode and state. Logo and stamp images are
 * picked from disk and optionally shrunk, then kept both as a BitmapImage for display and as raw
 * bytes for saving.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.GSTIN;
using GSTRAPI.Interface;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using UnitOfWorkDemo.Infrastructure.Repositories;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Edits a CompanyInformationEntity on top of EditItemModel, which receives the item, the
    /// new-record flag and an item name; Save, Close and OpenSetting override that base.
    /// </summary>
    public class EditCompanyInformationViewModel : EditItemModel<CompanyInformationEntity>
    {
        /// <summary>
        /// Logger for this class; failures in construction, saving, login posting and the GST
        /// lookup are written here.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised after NewCompany succeeds, with the saved entity; its IsPrimaryCompany is set
        /// from the Yes/No choice just before the call.
        /// </summary>
        public event SaveDlg OnSaveCompany;
        /// <summary>
        /// Raised after ModifyCompany succeeds, with the entity flagged the same way as for
        /// OnSaveCompany.
        /// </summary>
        public event SaveDlg OnUpdateCompany;

        public delegate void SaveCompanyDlg(CompanyInformationEntity Item);

        private string _name;
        private string _address;
        private string _key;
        private string _mobileNumber;
        private ICommonFuncDI _commonFuncDI;
        private IFileConfig _fileConfig;
        /// <summary>
        /// GST number the record had when OnEdit loaded it. GetDetail skips the online lookup while
        /// the number equals this value, so opening an existing company does not overwrite its
        /// stored name and address. It stays empty for a new record.
        /// </summary>
        private string oldCompamyGSTNumber = "";
        private ILoginDetailRepository _loginDetailRepository;
        private IAuthenticationAPIMaster _authenticationAPI;
        private IManageCompanyInformation _manageCompanyInformation;

        private ICommand _testeWayBillAuthenticationCommand;
        /// <summary>
        /// Choices for IsPrimaryCompany. OnEdit picks the first entry when this company is the
        /// selected one and the last entry otherwise, and Save compares the value with "Yes", so
        /// the order of the two entries matters.
        /// </summary>
        private List<string> _primaryList = new List<string>() { "Yes", "No" };
        private string _isPrimaryCompany;
        private List<string> _imageProperties;
        private string _selectedImageType;
        private string _selectedStampImageType;
        private string _licenseNumber;
        private string _city;
        private bool? _isCompanyTypeEnable = true;

        /// <summary>
        /// Entries of ImageProperties. SELECT_ACTION means no choice has been made yet, and it
        /// makes the upload methods ask the user. RESIZE shrinks the image into a fixed box.
        /// NO_CHANGE uses the chosen file as it is.
        /// </summary>
        private const string SELECT_ACTION = "Select Action";
        private const string RESIZE = "Resize";
        private const string NO_CHANGE = "No Change";
        /// <summary>
        /// Id of the record being edited, taken from the entity in OnEdit or from the Guid that
        /// Save assigns; GetCompanyEntity uses it only while NewRecord is false.
        /// </summary>
        private string _companyId = "0";
        /// <summary>
        /// True until OnEdit loads an existing company or Save creates one. It decides between
        /// NewCompany and ModifyCompany and drives IsCompanyTypeEnable. It is set from the loaded
        /// entity, not from the isNewRecord argument.
        /// </summary>
        private bool NewRecord = true;

        /// <summary>
        /// Sets only the helper. Init is not run, so lists such as ReturnFrequencies, CompanyTypes
        /// and StateList stay null, and the company manager, file config and authentication API are
        /// left unset.
        /// </summary>
        public EditCompanyInformationViewModel() : base()
        {
            _commonFuncDI = new CommonFuncDI();
        }

        /// <summary>
        /// Passes the fixed item name "Company" to the base and fills the choice lists. It sets no
        /// company manager or file config and does not load the item, so the fields start empty. An
        /// exception from Init is logged and swallowed, which leaves the model partly set up.
        /// </summary>
        public EditCompanyInformationViewModel(CompanyInformationEntity item, bool isNewRecord, ICommonFuncDI commonFuncDI,ILoginDetailRepository loginDetailRepository, IAuthenticationAPIMaster authenticationAPI)
            : base(item, isNewRecord, "Company")
        {
            try
            {
                _loginDetailRepository = loginDetailRepository;
                _authenticationAPI = authenticationAPI;
                Init(commonFuncDI);
            }
            catch (Exception ex)
            {
                log.Error("EditCompanyInformationViewModel-CompanyInformationViewModel", ex);
            }
        }

        /// <summary>
        /// Created lazily on first read and reused afterwards; its canExecute returns true, so it
        /// can run at any time, and it calls DoeWayBillAuthenticate.
        /// </summary>
        public ICommand TesteWayBillAuthenticationCommand
        {
            get
            {
                if (_testeWayBillAuthenticationCommand == null)
                {
                    _testeWayBillAuthenticationCommand = new RelayCommand(
                        param => DoeWayBillAuthenticate(param),
                        param => true
                        );
                }

                return _testeWayBillAuthenticationCommand;
            }
            set
            {
                SetProperty(ref _testeWayBillAuthenticationCommand, value);
            }
        }

        /// <summary>
        /// Tests the e-way bill credentials currently in the form. GSTNumber and the two GSP fields
        /// are first copied into the global CommonInfo, and these copies stay there whatever the
        /// outcome. Authenticate is then called with no arguments. A null result reports a generic
        /// failure, and status "0" has its error text mapped through ErrorCodes before it is shown.
        /// </summary>
        private void DoeWayBillAuthenticate(object obj)
        {
            GSTRAPI.Models.EWayBillResponse ewayBillResponses = null;

            CommonInfo.GstNumber = GSTNumber;
            CommonInfo.GSPUserNameForEWayBill = GSPUserNameForEWayBill;
            CommonInfo.GSPPasswordForEWayBill = GSPPasswordForEWayBill;
            var AuthenticateModel = _authenticationAPI.Authenticate();

            if (AuthenticateModel == null)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Authentication failed.");
                return;
            }

            // A status code of "0" is treated as failure. A null response is reported above.
            if (AuthenticateModel?.status_cd == "0")
            {
                ewayBillResponses = new GSTRAPI.Models.EWayBillResponse();
                ewayBillResponses.Error = AuthenticateModel.Error;
                ewayBillResponses.status_cd = "0";

                var errorCodes = new Aldavel.Model.ErrorCodes();
                // The lookup key is the error message and the status description joined by one
                // space.
                var errorMsg = errorCodes.GetErrorDescription(ewayBillResponses.Error.Message + " " + AuthenticateModel.status_desc);

                log.Info("eWayBill Aythentication error message " + errorMsg);
                NotificationProvider.Error(CommonInfo.Caption, errorMsg);
                return;
            }

            ewayBillResponses = new GSTRAPI.Models.EWayBillResponse();
            ewayBillResponses.Error = AuthenticateModel.Error;
            ewayBillResponses.status_cd = "0";

            // Reached for any non-null result whose status_cd is not "0", including a null status.
            NotificationProvider.Info(CommonInfo.Caption, "Successfull Authenticated.");
        }

        public List<string> PrimaryList
        {
            get { return _primaryList; }
            set
            {
                SetProperty(ref _primaryList, value);
               
            }
        }
        /// <summary>
        /// Holds an entry of PrimaryList. Save compares it with "Yes" to choose the primary company
        /// id and to flag the entity passed to the save events. It stays null until OnEdit sets it.
        /// </summary>
        public string IsPrimaryCompany
        {
            get
            {

                return _isPrimaryCompany;
            }
            set
            {
                SetProperty(ref _isPrimaryCompany, value);

            }
        }

        /// <summary>
        /// Filled by Init with the three image actions; the logo picker and the stamp picker both
        /// use this list.
        /// </summary>
        public List<string> ImageProperties
        {
            get { return _imageProperties; }
            set
            {
                SetProperty(ref _imageProperties, value);
            }
        }

        /// <summary>
        /// Action for the store logo. UploadImage replaces SELECT_ACTION with RESIZE or NO_CHANGE
        /// after asking the user, so the question comes up only once per view model unless the
        /// selection is reset.
        /// </summary>
        public string SelectedImageType
        {
            get { return _selectedImageType; }
            set
            {
                SetProperty(ref _selectedImageType, value);
            }
        }

        /// <summary>
        /// Action for the stamp image, handled by UploadStampImage in the same way as
        /// SelectedImageType.
        /// </summary>
        public string SelectedStampImageType
        {
            get { return _selectedStampImageType; }
            set
            {
                SetProperty(ref _selectedStampImageType, value);
            }
        }
        /// <summary>
        /// Saved on the entity and published as CommonInfo.StoreLicenseNumber.
        /// </summary>
        public string LicenseNumber
        {
            get { return _licenseNumber; }
            set
            {
                SetProperty(ref _licenseNumber, value);
            }
        }

        /// <summary>
        /// Saved on the entity and published as CommonInfo.StoreCity; the GST lookup does not fill
        /// it.
        /// </summary>
        public string City
        {
            get { return _city; }
            set
            {
                SetProperty(ref _city, value);
            }
        }

        /// <summary>
        /// Fills every choice list and default selection; both full constructors call it. The
        /// return frequency options get ids 0 and 1, and FillStoreTypes reads the item field, so
        /// that field must already be assigned when Init runs.
        /// </summary>
        private void Init(ICommonFuncDI commonFuncDI)

        {
            _commonFuncDI = commonFuncDI;
            ReturnFrequencies = new List<Aldavel.Model.CustomList>();
            ReturnFrequencies.Add(new Aldavel.Model.CustomList(GSTReturnFrequencyEnum.Monthly.ToString(), 0));
            ReturnFrequencies.Add(new Aldavel.Model.CustomList(GSTReturnFrequencyEnum.Quarterly.ToString(), 1));
            // The first option (id 0) is selected by writing the backing field directly, so no
            // change notification is raised for it.
            _selectedReturnFrequeny = _returnFrequencies[0].Id;
            FillStoreTypes();

            CurrencyClc = CommonFunc.GetEnumValues(typeof(CurrencyType));
            GSTTypes = CommonFunc.GetEnumValues(typeof(CommonInfo.GSTTypes));
            StateList = CommonFunc.GetAllStates();
            PrimaryList = _primaryList;

            ImageProperties = new List<string>();
            ImageProperties.Add(SELECT_ACTION);
            ImageProperties.Add(RESIZE);
            ImageProperties.Add(NO_CHANGE);
            SelectedImageType = SELECT_ACTION;
            SelectedStampImageType = SELECT_ACTION;
            SettingVisibility = Visibility.Collapsed;
            // Default currency for a new record, which OnEdit replaces with the stored one.
            // SetCommonInfoValues and GetCompanyEntity parse this string, so it must hold a
            // CurrencyType name.
            SelCurrency = CurrencyType.Rupees.ToString();
        }

        /// <summary>
        /// Main constructor. It keeps the passed entity in the private item field and then reloads
        /// the record by its Id through the manager. The reload is assigned to the parameter only,
        /// so the field keeps the entity that was passed in. A reloaded record with a non-empty Id
        /// is copied into the properties by OnEdit; otherwise the form starts blank as a new
        /// record.
        /// </summary>
        public EditCompanyInformationViewModel(CompanyInformationEntity item, bool isNewRecord,  string itemName, ICommonFuncDI commonFuncDI, ILoginDetailRepository loginDetailRepository, IAuthenticationAPIMaster authenticationAPI, IManageCompanyInformation manageCompanyInformation)
            : base(item, isNewRecord, itemName)
        {
            _authenticationAPI = authenticationAPI;
            this.item = item;
            this.itemName = itemName;
            _commonFuncDI = commonFuncDI;
            _manageCompanyInformation = manageCompanyInformation;
            // Supplies SystemFilePath, under whose Temp folder the upload methods write resized
            // image copies.
            _fileConfig = new FileConfig();
            item = _manageCompanyInformation.GetCompanyById(item.Id);
            
               // Runs before OnEdit so that the loaded values replace the defaults Init sets, such
               // as the currency and the return frequency.
               Init(commonFuncDI);
           
            
            if (!string.IsNullOrEmpty(item?.Id))
            {
                OnEdit(item);
            }
            else
            {
                NewRecord = true;
            }

            _loginDetailRepository = loginDetailRepository;
            HasMinimizeButton = false;
        }

        public Window CompanyInformationWindow { get; set; }

        /// <summary>
        /// Builds CompanyTypes from every StoreTypes name, each shown by its description text.
        /// While the item field is null or has an Id of "0" or empty, Opticals is left out, so only
        /// an existing record is offered that type.
        /// </summary>
        public void FillStoreTypes()
        {
            string[] array = Enum.GetNames(typeof(CommonInfo.StoreTypes));
            CompanyTypes = new List<string>();
            foreach (string name in array)
            {
                if (item?.Id == "0" || string.IsNullOrEmpty(item?.Id))
                {
                    if (name == CommonInfo.StoreTypes.Opticals.ToString())
                    {
                        continue;
                    }
                }
                // Enum.Parse turns the name back into a value so that GetEnumDescription can give
                // its display text. GetCompanyEntity parses the selection back after turning
                // spaces into underscores, so a description must equal its name with underscores
                // shown as spaces.
                var storeType = (CommonInfo.StoreTypes)Enum.Parse(typeof(CommonInfo.StoreTypes), name);
                CompanyTypes.Add(CommonFunc.GetEnumDescription(storeType));
            }
        }

        private Dictionary<string, string> _stateList;

        /// <summary>
        /// Filled from CommonFunc.GetAllStates in Init.
        /// </summary>
        public Dictionary<string, string> StateList
        {
            get
            {
                return _stateList;
            }
            set
            {
                SetProperty(ref _stateList, value);
            }
        }

        private string _selStateCode;

        /// <summary>
        /// State code saved on the entity and published as CommonInfo.StoreStateCode; OnEdit or a
        /// successful GST lookup sets it.
        /// </summary>
        public string SelStateCode
        {
            get
            {
                return _selStateCode;
            }
            set
            {
                SetProperty(ref _selStateCode, value);
            }
        }

        private string _bankName;

        /// <summary>
        /// Bank details are saved on the entity and published to CommonInfo; BankBranch is saved
        /// but not published.
        /// </summary>
        public string BankName
        {
            get
            {
                return _bankName;
            }
            set
            {
                SetProperty(ref _bankName, value);
            }
        }

        private string _googleReviewUrl;

        /// <summary>
        /// Saved on the entity and published as CommonInfo.StoreGoogleReviewUrl.
        /// </summary>
        public string GoogleReviewUrl
        {
            get
            {
                return _googleReviewUrl;
            }
            set
            {
                SetProperty(ref _googleReviewUrl, value);
            }
        }

        private string _menuUrl;

        /// <summary>
        /// Saved on the entity and published as CommonInfo.StoreMenuUrl.
        /// </summary>
        public string MenuUrl
        {
            get
            {
                return _menuUrl;
            }
            set
            {
                SetProperty(ref _menuUrl, value);
            }
        }

        private string _headLine1;

        /// <summary>
        /// The two headlines are saved on the entity and published to CommonInfo.HeadLine1 and
        /// HeadLine2.
        /// </summary>
        public string HeadLine1
        {
            get
            {
                return _headLine1;
            }
            set
            {
                SetProperty(ref _headLine1, value);
            }
        }

        private string _headLine2;

        public string HeadLine2
        {
            get
            {
                return _headLine2;
            }
            set
            {
                SetProperty(ref _headLine2, value);
            }
        }

        private string _footerLine;

        /// <summary>
        /// The footer lines are saved on the entity; SetCommonInfoValues does not publish either of
        /// them.
        /// </summary>
        public string FooterLine
        {
            get
            {
                return _footerLine;
            }
            set
            {
                SetProperty(ref _footerLine, value);
            }
        }

        private string _footerLine2;

        public string FooterLine2
        {
            get
            {
                return _footerLine2;
            }
            set
            {
                SetProperty(ref _footerLine2, value);
            }
        }


        private string _companyWebstie;

        public string CompanyWebstie
        {
            get
            {
                return _companyWebstie;
            }
            set
            {
                SetProperty(ref _companyWebstie, value);
            }
        }

        private string _termsAndConditions;

        /// <summary>
        /// Saved on the entity and published as CommonInfo.TermsAndConditions.
        /// </summary>
        public string TermsAndConditions
        {
            get
            {
                return _termsAndConditions;
            }
            set
            {
                SetProperty(ref _termsAndConditions, value);
            }
        }

        private string _bankAccountNumber;

        public string BankAccountNumber
        {
            get
            {
                return _bankAccountNumber;
            }
            set
            {
                SetProperty(ref _bankAccountNumber, value);
            }
        }

        private string _bankBranch;

        public string BankBranch
        {
            get
            {
                return _bankBranch;
            }
            set
            {
                SetProperty(ref _bankBranch, value);
            }
        }

        private string _bankIFSCCode;

        public string BankIFSCCode
        {
            get
            {
                return _bankIFSCCode;
            }
            set
            {
                SetProperty(ref _bankIFSCCode, value);
            }
        }

        private string _accountHolderName;

        public string AccountHolderName
        {
            get
            {
                return _accountHolderName;
            }
            set
            {
                SetProperty(ref _accountHolderName, value);
            }
        }

        /// <summary>
        /// Saved on the entity and published as CommonInfo.GstUserName; the e-way bill test does
        /// not read it.
        /// </summary>
        private string _gstUserName;

        public string GSTUserName
        {
            get
            {
                return _gstUserName;
            }
            set
            {
                SetProperty(ref _gstUserName, value);
            }
        }
        private string _gspUserNameForEWayBill;

        /// <summary>
        /// Saved as the entity's GSPUserName. It is copied to CommonInfo both by
        /// SetCommonInfoValues and by the e-way bill test.
        /// </summary>
        public string GSPUserNameForEWayBill
        {
            get
            {
                return _gspUserNameForEWayBill;
            }
            set
            {
                SetProperty(ref _gspUserNameForEWayBill, value);
            }
        }

        private string _gspPasswordForEWayBill;

        /// <summary>
        /// Saved as the entity's GSPPassword; DoeWayBillAuthenticate copies the current text to
        /// CommonInfo before it authenticates.
        /// </summary>
        public string GSPPasswordForEWayBill
        {
            get
            {
                return _gspPasswordForEWayBill;
            }
            set
            {
                SetProperty(ref _gspPasswordForEWayBill, value);
            }
        }

        /// <summary>
        /// Published as CommonInfo.ImageFilePath by SetCommonInfoValues; no method of this class
        /// assigns it.
        /// </summary>
        public string _imagepath;

        public string Imagepath
        {
            get
            {
                return _imagepath;
            }
            set
            {
                SetProperty(ref _imagepath, value);
            }
        }

        private string _gstNumber;

        /// <summary>
        /// GetDetail runs before the backing field changes, and only when the new value differs
        /// from the old one. It may overwrite Name, Address, Pincode and SelStateCode with the
        /// lookup result. OnEdit avoids that for the stored number by setting oldCompamyGSTNumber
        /// first.
        /// </summary>
        public string GSTNumber
        {
            get
            {
                return _gstNumber;
            }
            set
            {
                if (value != _gstNumber)
                {
                    GetDetail(value);
                }

                SetProperty(ref _gstNumber, value);
            }
        }

        private string _panCardNumber;

        public string PanCardNumber
        {
            get
            {
                return _panCardNumber;
            }
            set
            {
                SetProperty(ref _panCardNumber, value);
            }
        }
        private List<string> _gstTypes;

        public List<string> GSTTypes
        {
            get
            {
                return _gstTypes;
            }
            set
            {
                SetProperty(ref _gstTypes, value);
            }
        }

        private List<Aldavel.Model.CustomList> _returnFrequencies;

        /// <summary>
        /// Options built in Init: Monthly with id 0 and Quarterly with id 1.
        /// </summary>
        public List<Aldavel.Model.CustomList> ReturnFrequencies
        {
            get
            {
                return _returnFrequencies;
            }
            set
            {
                SetProperty(ref _returnFrequencies, value);
            }
        }

        private int _selectedReturnFrequeny;

        /// <summary>
        /// Id of the chosen frequency. It is saved as the entity's ReturnFrequency and written to
        /// the GSTReturnFrequency setting as text, for example "1" for Quarterly.
        /// </summary>
        public int SelectedReturnFrequeny
        {
            get
            {
                return _selectedReturnFrequeny;
            }
            set
            {
                SetProperty(ref _selectedReturnFrequeny, value);
            }
        }

        private string _selGSTType;

        /// <summary>
        /// Name of a CommonInfo.GSTTypes value; GetCompanyEntity parses it and falls back to
        /// Regular when it is null.
        /// </summary>
        public string SelGSTType
        {
            get
            {
                return _selGSTType;
            }
            set
            {
                SetProperty(ref _selGSTType, value);
            }
        }

        private List<string> _companyTypes;

        public List<string> CompanyTypes
        {
            get
            {
                return _companyTypes;
            }
            set
            {
                SetProperty(ref _companyTypes, value);
            }
        }

        private List<string> _currencyClc;
        /// <summary>
        /// Names of the CurrencyType values, offered for SelCurrency.
        /// </summary>
        public List<string> CurrencyClc
        {
            get
            {
                return _currencyClc;
            }
            set
            {
                SetProperty(ref _currencyClc, value);
            }
        }

        private string _selCompanyType;

        /// <summary>
        /// Description text of the store type, not its enum name. Save requires it, and
        /// SetSettingXml uses it to pick the settings file name and the defaults to write.
        /// </summary>
        public string SelCompanyType
        {
            get
            {
                return _selCompanyType;
            }
            set
            {
                SetProperty(ref _selCompanyType, value);
            }
        }

        private string _selCurrency;

        public string SelCurrency
        {
            get
            {
                return _selCurrency;
            }
            set
            {
                SetProperty(ref _selCurrency, value);
            }
        }

        /// <summary>
        /// Reading this while NewRecord is true resets the field to true without a notification, so
        /// a false value set on a new record is not returned. After OnEdit or a first save, the
        /// stored value is returned.
        /// </summary>
        public bool? IsCompanyTypeEnable
        {
            get
            {
                if (NewRecord)
                {
                    // for new record
                    _isCompanyTypeEnable = true;
                }
                return _isCompanyTypeEnable;
            }
            set
            {
                SetProperty(ref _isCompanyTypeEnable, value);
            }
        }

        #region Public Properties

        /// <summary>
        /// The getter replaces a null field with an empty string and keeps it. Members that read
        /// the field directly, such as GetCompanyEntity and SetCommonInfoValues, see null until the
        /// getter has run once.
        /// </summary>
        public string Name
        {
            get
            {
                if (_name == null)
                {
                    _name = "";
                }
                return _name;
            }

            set
            {
                SetProperty(ref _name, value);
            }
        }

        /// <summary>
        /// Same null-to-empty getter as Name; the GST lookup can also set this value.
        /// </summary>
        public string Address
        {
            get
            {
                if (_address == null)
                {
                    _address = "";
                }
                return _address;
            }

            set
            {
                SetProperty(ref _address, value);
            }
        }

        /// <summary>
        /// Same null-to-empty getter as Name.
        /// </summary>
        public string Key
        {
            get
            {
                if (_key == null)
                {
                    _key = "";
                }
                return _key;
            }

            set
            {
                SetProperty(ref _key, value);
            }
        }

        /// <summary>
        /// Same null-to-empty getter as Name; SetCommonInfoValues reads it through the getter, so
        /// it publishes an empty string rather than null.
        /// </summary>
        public string MobileNumber
        {
            get
            {
                if (_mobileNumber == null)
                {
                    _mobileNumber = "";
                }
                return _mobileNumber;
            }

            set
            {
                SetProperty(ref _mobileNumber, value);
            }
        }

        private string _upiId;

        /// <summary>
        /// The setter shows an error for a non-empty value without "@", for example "abc", but
        /// still stores it. Save repeats the check and refuses to save. Loading such a stored value
        /// in OnEdit shows the error as well.
        /// </summary>
        public string UPIId
        {
            get
            {
                if (_upiId == null)
                {
                    _upiId = "";
                }
                return _upiId;
            }
            set
            {
                if (!string.IsNullOrEmpty(value) && !value.Contains("@"))
                {
                    NotificationProvider.Error(CommonInfo.Caption, "Please enter valid upi id.");
                }
                SetProperty(ref _upiId, value);
            }
        }

        private string _emailAddress;

        /// <summary>
        /// Save requires it to be non-empty and accepted by both the MailAddress check and the
        /// regex check.
        /// </summary>
        public string EmailAddress
        {
            get
            {
                if (_emailAddress == null)
                {
                    _emailAddress = "";
                }
                return _emailAddress;
            }
            set
            {

                SetProperty(ref _emailAddress, value);
            }
        }

        private string _companyWebsite;

        /// <summary>
        /// Saved as the entity's CompanyWebstie and published as CommonInfo.StoreWebsite.
        /// </summary>
        public string CompanyWebsite
        {
            get
            {
                if (_companyWebsite == null)
                {
                    _companyWebsite = "";
                }
                return _companyWebsite;
            }
            set
            {

                SetProperty(ref _companyWebsite, value);
            }
        }


        private string _pincode;

        /// <summary>
        /// Also set by GetDetail from the pincode in the lookup response.
        /// </summary>
        public string Pincode
        {
            get
            {
                if (_pincode == null)
                {
                    _pincode = "";
                }
                return _pincode;
            }
            set
            {

                SetProperty(ref _pincode, value);
            }
        }
        #endregion
        private ICommand _click_OkCommand;
        /// <summary>
        /// Created lazily. It runs Save through DoSave and ignores the result, so a failed check
        /// shows up only as a notification.
        /// </summary>
        public ICommand Click_OkCommand
        {
            get
            {
                if (_click_OkCommand == null)
                {
                    _click_OkCommand = new RelayCommand(param => DoSave(param));
                }

                return _click_OkCommand;
            }

            set
            {
                SetProperty(ref _click_OkCommand, value);
            }
        }

        private void DoSave(object obj)
        {
            Save(obj);
        }

        public CompanyInformationEntity Item { get; internal set; }
        /// <summary>
        /// Entity passed to the main constructor. FillStoreTypes reads its Id to decide whether
        /// Opticals is offered. It is null when either other constructor is used.
        /// </summary>
        private CompanyInformationEntity item;
        private string itemName;

        /// <summary>
        /// Copies a loaded entity into the properties and marks the model as editing an existing
        /// record. oldCompamyGSTNumber is set before GSTNumber so that the setter skips the lookup
        /// for the stored number. IsPrimaryCompany becomes the first list entry only when this Id
        /// equals the currently selected company id. Logo bytes are kept unchanged for saving and
        /// converted to BitmapImage for display. The method ends by calling SetCommonInfoValues, so
        /// opening a company already updates the global store values.
        /// </summary>
        private void OnEdit(CompanyInformationEntity company)
        {
            oldCompamyGSTNumber = company.GSTNumber;
            Name = company.Name;
            EmailAddress = company.EmailAddress;
            Address = company.Address;
            Pincode = company.Pincode;
            CompanyWebsite = company.CompanyWebstie;
            SelCompanyType = CommonFunc.GetEnumDescription(company.CompanyType);
            MobileNumber = company.Mobile;

            NewRecord = false;
            _companyId = company.Id;
            SelGSTType = company.GSTType.ToString();
            GSTNumber = company.GSTNumber;
            GSTUserName = company.GSTUserName;
            GSPUserNameForEWayBill = company.GSPUserName;
            GSPPasswordForEWayBill = company.GSPPassword;
            SelStateCode = company.StateCode;
            BankName = company.BankName;
            BankIFSCCode = company.BankIFSCCode;
            AccountHolderName = company.AccountHolderName;
            BankAccountNumber = company.BankAccountNumber;
            BankBranch = company.BankBranch;
            // A missing ReturnFrequency becomes 0, which is the Monthly option.
            SelectedReturnFrequeny = company.ReturnFrequency.GetValueOrDefault();
            IsPrimaryCompany = _commonFuncDI.GetSelectedCompanyId() == company.Id ? _primaryList.FirstOrDefault() : _primaryList.LastOrDefault();
            LicenseNumber = company.LicenseNumber;
            City = company.City;
            _logo1ByteArray = company.Logo1;
            _logo1ByteArrayStamp = company.StampLogo;
            CompanyLogo = Aldavel.WPFBasedCommon.ConvertToBitmapImage(company.Logo1);
            StampLogo = Aldavel.WPFBasedCommon.ConvertToBitmapImage(company.StampLogo);
            TermsAndConditions = company.TermsAndConditions;
            UPIId = company.UPIId;
            GoogleReviewUrl = company.GoogleReviewUrl;
            MenuUrl = company.MenuUrl;
            HeadLine1 = company.HeadLine1;
            HeadLine2 = company.HeadLine2;
            FooterLine = company.FooterLine;
            FooterLine2 = company.FooterLine2;
            CompanyWebsite = company.CompanyWebstie;
            PanCardNumber = company.PanCardNumber;
            SelCurrency = company.Currency.ToString();

            SetCommonInfoValues();
        }

        /// <summary>
        /// Publishes the current values into the static CommonInfo store. It reads backing fields,
        /// so a field that is still null is published as null. Currency parsing throws if
        /// _selCurrency is not a CurrencyType name. The GSTReturnFrequency setting is written only
        /// when its stored text differs from the selected id.
        /// </summary>
        private void SetCommonInfoValues()
        {
            CommonInfo.StampLogo = _logo1ByteArrayStamp;
            CommonInfo.StoreLogo = _logo1ByteArray;
            CommonInfo.TermsAndConditions = _termsAndConditions;
            CommonInfo.StoreAddress = _address;
            CommonInfo.StoreEmail = _emailAddress;
            CommonInfo.StoreMobileNumber = MobileNumber;
            CommonInfo.StoreType = _selCompanyType;
            CommonInfo.CurrencyType = (CurrencyType)Enum.Parse(typeof(CurrencyType), _selCurrency);
            CommonInfo.StoreName = _name;
            CommonInfo.StoreWebsite = _companyWebsite;
            CommonInfo.GstNumber = _gstNumber;
            CommonInfo.GstUserName = _gstUserName;
            CommonInfo.GSPUserNameForEWayBill = _gspUserNameForEWayBill;
            CommonInfo.GSPPasswordForEWayBill = _gspPasswordForEWayBill;
            CommonInfo.StoreStateCode = _selStateCode;
            CommonInfo.GSTReturnFrequency = _selectedReturnFrequeny.ToString();
            CommonInfo.ImageFilePath = _imagepath;
            CommonInfo.StorePincode = _pincode;
            CommonInfo.BankName = _bankName;
            CommonInfo.BankAccountNumber = _bankAccountNumber;
            CommonInfo.BankIFSCCode = _bankIFSCCode;
            CommonInfo.AccountHolderName = _accountHolderName;
            CommonInfo.StoreLicenseNumber = _licenseNumber;
            CommonInfo.StoreCity = _city;
            CommonInfo.StoreUPIId = _upiId;
            CommonInfo.StoreGoogleReviewUrl = _googleReviewUrl;
            CommonInfo.StoreMenuUrl = _menuUrl;
            CommonInfo.StorePanCard = _panCardNumber;
            CommonInfo.StoreWebsite = _companyWebsite;
            CommonInfo.HeadLine1 = _headLine1;
            CommonInfo.HeadLine2 = _headLine2;

            if (Convert.ToString(CommonFunc.ReadSetting("GSTReturnFrequency", null)) != _selectedReturnFrequeny.ToString())
            {
                CommonFunc.SetSetting("GSTReturnFrequency", _selectedReturnFrequeny.ToString());
            }
        }

        /// <summary>
        /// Creates the settings XML file for the selected store type when it does not exist yet.
        /// The path joins SystemFilePath, "//" and the file name the helper returns for the type.
        /// An existing file is loaded and the method then returns without any change. Otherwise a
        /// fresh &lt;Document&gt; root is filled with defaults for Other_Store on the Common
        /// screen, for Mandi, for Medical_Store, or for Other_Store on the Imperial screen, and
        /// then saved.
        /// </summary>
        public void SetSettingXml(string companyId)
        {
            string xmlPath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(_selCompanyType);
            XmlDocument xdDoc = null;
            xdDoc = new XmlDocument();
            if (!File.Exists(xmlPath))
            {
                xdDoc.LoadXml("<Document></Document>");
            }
            else
            {
                xdDoc.Load(xmlPath);
            }

            if (File.Exists(xmlPath))
            {

                return;
            }

            // setting for dynamic UI
            if (_selCompanyType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Other_Store) && CommonInfo.ScreenType == ScreenTypes.Common.ToString())
            {
                var basicSetting = new Aldavel.ViewModel.OtherSetting();
                basicSetting.SaveOtherXml(xmlPath, xdDoc, companyId);
            }
            else if (_selCompanyType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Mandi))
            {
                SaveMandiXml(xmlPath, xdDoc, companyId);
            }
            else if (_selCompanyType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Medical_Store))
            {
                var medicalSetting = new Aldavel.ViewModel.MedicalSetting(_commonFuncDI);
                medicalSetting.SaveSetting(xmlPath, xdDoc, companyId);
            }
            else if (_selCompanyType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Other_Store))
            {
                // Other_Store outside the Common screen gets defaults only on the Imperial screen;
                // any other screen type falls through to saving the empty root.
                if (CommonInfo.ScreenType == ScreenTypes.Imperial.ToString())
                {
                    var imperialSetting = new Aldavel.ViewModel.ImperialSetting();
                    imperialSetting.SaveDynamicXml(xmlPath, xdDoc, companyId);
                }
            }

            // The save also happens when no branch wrote anything. The resulting file then exists,
            // so later calls return early.
            xdDoc.Save(xmlPath);
        }

        /// <summary>
        /// Writes the Mandi defaults to the partner, product, transaction and party payment nodes,
        /// creating each node under the root when it is absent, and saves to xmlPath. SetSettingXml
        /// then saves the same document again.
        /// </summary>
        private void SaveMandiXml(string xmlPath, XmlDocument xdDoc, string companyId)
        {
            // partner setting
            SetPartnerEditForMandi(xdDoc, companyId);

            // product setting
            SetProductEditForMandi(xdDoc);

            // transaction setting
            SetTransactionEditForMandi(xdDoc);

            // party payment setting
            SetPartyPaymentTransactionEditForMandi(xdDoc);

            xdDoc.Save(xmlPath);
        }

        /// <summary>
        /// Hides the listed party payment fields and sets default values: NonGST account type,
        /// "None" for the reference invoice and bank transfer as the payment type. Calls with a
        /// fourth argument pass an attribute name such as "value" or "visibility" to the helper.
        /// </summary>
        private void SetPartyPaymentTransactionEditForMandi(XmlDocument xdDoc)
        {
            XmlNode partyPaymentNode = xdDoc.SelectSingleNode("//PartyPaymentEdit");
            if (partyPaymentNode == null)
            {
                partyPaymentNode = xdDoc.CreateElement("PartyPaymentOutEdit");
                xdDoc.DocumentElement.AppendChild(partyPaymentNode);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowReceiptNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowDescriptionText", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowPaymentType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowPurchaseInvoiceNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowTransaction", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowAccountType", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowAccountType", AccountType.NonGST.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowReferenceInvoiceNumber", false.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowReferenceInvoiceNumber", "None", "value");
            _commonFuncDI.SetAttributeValue(xdDoc, partyPaymentNode, "ShowPaymentType", PaymentType.BankTransfer.ToString(), "value");
        }

        /// <summary>
        /// Hides the expiry date, batch, packing and free fields on the node found or created under
        /// the name "Transactiondit".
        /// </summary>
        private void SetTransactionEditForMandi(XmlDocument xdDoc)
        {
            XmlNode tranactionNode = xdDoc.SelectSingleNode("//Transactiondit");
            if (tranactionNode == null)
            {
                tranactionNode = xdDoc.CreateElement("Transactiondit");
                xdDoc.DocumentElement.AppendChild(tranactionNode);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, tranactionNode, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, tranactionNode, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, tranactionNode, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, tranactionNode, "ShowFree", false.ToString());
        }

        /// <summary>
        /// Sets every listed product field to False except ShowCommission, which is set to True.
        /// </summary>
        private void SetProductEditForMandi(XmlDocument xdDoc)
        {
            XmlNode productNode = xdDoc.SelectSingleNode("//ProductEdit");
            if (productNode == null)
            {
                productNode = xdDoc.CreateElement("ProductEdit");
                xdDoc.DocumentElement.AppendChild(productNode);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowExpiryDate", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowBatchNumber", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowCommission", true.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowHsnCode", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowCompanyName", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowFristUnit", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowPacking", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowGsttext", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowWholeSellPriceB", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowWholeSellPriceC", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowMRP", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowAdCess", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowDiscount", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowMRP", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowCostPrice", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowGSTTaxSlabField", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowMRP", false.ToString());
            _commonFuncDI.SetAttributeValue(xdDoc, productNode, "ShowProductType", false.ToString());
        }

        /// <summary>
        /// Hides the license number on partners, then lets the helper write the company settings
        /// when an id is given. Save passes null here when it could not find a primary company id.
        /// </summary>
        private void SetPartnerEditForMandi(XmlDocument xdDoc, string companyId)
        {
            XmlNode partnerNode = xdDoc.SelectSingleNode("//PartnerEdit");
            if (partnerNode == null)
            {
                partnerNode = xdDoc.CreateElement("PartnerEdit");
                xdDoc.DocumentElement.AppendChild(partnerNode);
            }

            _commonFuncDI.SetAttributeValue(xdDoc, partnerNode, "ShowLicenseNumber", false.ToString());

            if (companyId != null)
            {
                _commonFuncDI.SetCompnaySetting(xdDoc, companyId);
            }
        }

        /// <summary>
        /// Builds a new entity from the backing fields, not the getters. Company type falls back to
        /// Medical_Store and GST type to Regular when nothing is selected, and spaces in a type
        /// description become underscores before parsing. Id is null for a new record so that Save
        /// can assign a Guid. Currency is parsed with no fallback.
        /// </summary>
        private CompanyInformationEntity GetCompanyEntity()
        {
            CompanyInformationEntity company = new CompanyInformationEntity
            {
                Address = _address,
                CompanyWebstie = _companyWebsite,
                EmailAddress = _emailAddress,
                CompanyType = _selCompanyType == null ? CommonInfo.StoreTypes.Medical_Store : (CommonInfo.StoreTypes)Enum.Parse(typeof(CommonInfo.StoreTypes), _selCompanyType.Replace(" ", "_")),
                Mobile = _mobileNumber,
                Name = _name,
                Pincode = _pincode,
                Id = NewRecord ? null : _companyId,
                GSTNumber = _gstNumber,
                GSTType = _selGSTType == null ? CommonInfo.GSTTypes.Regular : (CommonInfo.GSTTypes)Enum.Parse(typeof(CommonInfo.GSTTypes), _selGSTType),
                GSTUserName = _gstUserName,
                GSPUserName = _gspUserNameForEWayBill,
                GSPPassword = _gspPasswordForEWayBill,
                StateCode = _selStateCode,
                ReturnFrequency = _selectedReturnFrequeny,
                BankName = _bankName,
                AccountHolderName = _accountHolderName,
                BankAccountNumber = _bankAccountNumber,
                BankBranch = _bankBranch,
                BankIFSCCode = _bankIFSCCode,
                LicenseNumber = _licenseNumber,
                City = _city,
                Logo1 = _logo1ByteArray,
                StampLogo = _logo1ByteArrayStamp,
                TermsAndConditions = _termsAndConditions,
                UPIId = _upiId,
                GoogleReviewUrl=_googleReviewUrl,
                MenuUrl=_menuUrl,
                HeadLine1=_headLine1,
                HeadLine2=_headLine2,
                FooterLine=_footerLine,
                FooterLine2=_footerLine2,
                PanCardNumber=_panCardNumber,
                Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), _selCurrency),
            };
            return company;
        }

        /// <summary>
        /// Validates the form, saves the record, then applies the follow-up steps in order. The
        /// checks cover the GST number, company type, presence of an email, UPI form and email
        /// validity; each failure shows a notification and returns false. The entity is built
        /// before validation, so a bad currency name throws there and the exception is rethrown
        /// after a notification. A new record gets the client id and a new Guid and goes to
        /// NewCompany; an existing one goes to ModifyCompany.
        /// </summary>
        protected override bool Save(object parameter)
        {
            log.Debug("Company Information Ok button");
            try
            {
                Aldavel.Service.UiServices.SetBusyState();
                CompanyInformationEntity company = GetCompanyEntity();

                // An empty GST number is allowed; a non-empty one must pass GSTINValidator.
                if (!string.IsNullOrEmpty(_gstNumber) && _gstNumber != null && !GSTINValidator.validGSTIN(_gstNumber))
                {
                    NotificationProvider.Error("GSTIN", "Number is not valid.");
                    return false;
                }

                if (string.IsNullOrEmpty(_selCompanyType))
                {
                    NotificationProvider.Error("Aldavel", "Please select company type.");
                    return false;
                }

                if (string.IsNullOrEmpty(_emailAddress))
                {
                    NotificationProvider.Error("Aldavel", "Email address can't be blank.");
                    return false;
                }

                if (!string.IsNullOrEmpty(_upiId) && !_upiId.Contains("@"))
                {
                    NotificationProvider.Error("Aldavel", "Please enter valid upi id.");
                    return false;
                }

                // The address must be accepted by both validators; if either one rejects it, the
                // save stops.
                if (!CommonFunc.IsValidEmailUsingMailAddessClass(_emailAddress) || !CommonFunc.IsValidEmailUsingRegex(_emailAddress))
                {
                    NotificationProvider.Error("Aldavel", "Email address is not valid.");
                    return false;
                }

                // For a new record company.Id is still null at this point, because the Guid is
                // assigned below. So primaryCompanyId stays null and the single-company fallback
                // further down decides it.
                string primaryCompanyId = null;
                if (IsPrimaryCompany?.ToLower() == "yes")
                    primaryCompanyId = company.Id;

                if (NewRecord)
                {
                    //new company

                    // set default value.
                    company.ClientId = CommonInfo.ClientId.GetValueOrDefault();
                    company.Id = Guid.NewGuid().ToString();
                    if (_manageCompanyInformation.NewCompany(company))
                    {
                        if (OnSaveCompany != null)
                        {
                            // The flag is set only when a handler is attached, and only on the
                            // object passed to that handler. The record was already saved without
                            // it.
                            company.IsPrimaryCompany = IsPrimaryCompany == "Yes" ? true : false;
                            OnSaveCompany.Invoke(company);
                        }
                    }
                    else
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Company information could not be saved.");
                        return false;
                    }
                }
                else
                {
                    // update the company
                    company.ClientId = CommonInfo.ClientId.GetValueOrDefault();
                    // The Id used here comes from _companyId through GetCompanyEntity.
                    if (_manageCompanyInformation.ModifyCompany(company))
                    {
                        if (OnUpdateCompany != null)
                        {
                            company.IsPrimaryCompany = IsPrimaryCompany == "Yes" ? true : false;
                            OnUpdateCompany.Invoke(company);
                        }
                    }
                    else
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Company information could not be saved.");
                        return false;
                    }
                }

                // set the company id if it is empty
                if (primaryCompanyId == null)
                {
                    // When ListCompanies(0, 10, "") returns exactly one company, its Id is used.
                    // This covers the first company created on an empty list. With two or more
                    // companies the id stays null.
                    var list = _manageCompanyInformation.ListCompanies(0, 10, "");
                    if (list.Count == 1)
                    {
                        primaryCompanyId = list[0].Id;
                    }
                }

                // This runs only after NewCompany or ModifyCompany reported success, as do the
                // global values and the login record below.
                SetSettingXml(primaryCompanyId);

                SetCommonInfoValues();

                // NewRecord is cleared and _companyId is set to the new Guid, so pressing OK again
                // on the same form modifies the created record instead of adding another.
                if (NewRecord)
                {
                    AddLoginAccessDetail(company);
                    NewRecord = false;
                    _companyId = company.Id;
                }

                // Shown after every successful save, whether the record is new or modified.
                NotificationProvider.Info("Restart", "Please restart application to apply changes.");
                
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and shown, then rethrown to the caller of the command.
                log.Error("CompanyInformation-Save", ex);
                NotificationProvider.Error("Renew error", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Posts a login record with the company name, mobile number, the current local time and an
        /// empty device id. Any failure is logged and swallowed, so it neither undoes nor fails the
        /// save that already happened.
        /// </summary>
        private void AddLoginAccessDetail(CompanyInformationEntity companyInformation)
        {
            try
            {
                var loginDetail = new GoogleSheetHelper.Models.LoginDetail();
                loginDetail.CompanyName = companyInformation.Name;
                loginDetail.LastTimeAccess = DateTime.Now;
                loginDetail.DeviceId = "";
                loginDetail.Mobile = companyInformation.Mobile;

                _loginDetailRepository.Post(loginDetail);
            }
            catch (Exception ex)
            {
                log.Error("AddLoginAccessDetail", ex);
            }
        }

        #region "logo changes"

        private ICommand _uploadImageCommand;

        /// <summary>
        /// Created lazily on first read and reused afterwards; the delete command and the stamp
        /// upload command below follow the same pattern.
        /// </summary>
        public ICommand UploadImageCommand
        {
            get
            {
                if (_uploadImageCommand == null)
                {
                    _uploadImageCommand = new RelayCommand(
                        param => UploadImage(param)
                        );
                }

                return _uploadImageCommand;
            }
        }

        private ICommand _deleteStoreImageCommand;

        public ICommand DeleteStoreImageCommand
        {
            get
            {
                if (_deleteStoreImageCommand == null)
                {
                    _deleteStoreImageCommand = new RelayCommand(
                        param => DeleteStoreImage(param)
                        );
                }

                return _deleteStoreImageCommand;
            }
        }

        private ICommand _deleteStampImageCommand;

        public ICommand DeleteStampImageCommand
        {
            get
            {
                if (_deleteStampImageCommand == null)
                {
                    _deleteStampImageCommand = new RelayCommand(
                        param => DeleteStampImage(param)
                        );
                }

                return _deleteStampImageCommand;
            }
        }

        /// <summary>
        /// Clears both the bytes to be saved and the displayed image, so the next save stores a
        /// null stamp.
        /// </summary>
        private void DeleteStampImage(object obj)
        {
            _logo1ByteArrayStamp = null;
            StampLogo = null;
        }

        /// <summary>
        /// Clears both the bytes to be saved and the displayed logo, so the next save stores a null
        /// Logo1.
        /// </summary>
        private void DeleteStoreImage(object obj)
        {
            _logo1ByteArray = null;
            CompanyLogo = null;
        }

        private ICommand _uploadStampImageCommand;

        public ICommand UploadStampImageCommand
        {
            get
            {
                if (_uploadStampImageCommand == null)
                {
                    _uploadStampImageCommand = new RelayCommand(
                        param => UploadStampImage(param)
                        );
                }

                return _uploadStampImageCommand;
            }
        }

        /// <summary>
        /// Loads the image at pathImageToConvert into a System.Drawing bitmap and saves it in icon
        /// format to pathToSave.
        /// </summary>
        public void ConvertToIco(string pathImageToConvert, string pathToSave)
        {
            System.Drawing.Image img;
            img = new System.Drawing.Bitmap(pathImageToConvert);

            img.Save(pathToSave, System.Drawing.Imaging.ImageFormat.Icon);
        }

        /// <summary>
        /// Raw bytes of the store logo, saved as Logo1 and published as CommonInfo.StoreLogo.
        /// OnEdit and UploadImage set them and DeleteStoreImage clears them.
        /// </summary>
        private byte[] _logo1ByteArray;

        /// <summary>
        /// Raw bytes of the stamp image, saved as StampLogo and published as CommonInfo.StampLogo;
        /// they change together with the StampLogo property.
        /// </summary>
        private byte[] _logo1ByteArrayStamp;

        public string Filepath;
        public string FileName;

        /// <summary>
        /// Lets the user pick the store logo file. On the first upload with no action chosen, it
        /// asks whether to resize and stores the answer in SelectedImageType. A resized copy
        /// limited to 222 by 94 pixels goes to the Temp folder under SystemFilePath with the same
        /// file name; with NO_CHANGE the original file is used. The chosen file is read twice, once
        /// into the displayed BitmapImage and once into the bytes saved later. Errors are shown and
        /// their stack trace is logged.
        /// </summary>
        public void UploadImage(object parameter)
        {
            try
            {

                if (SelectedImageType == SELECT_ACTION)
                {
                    if (MessageBox.Show("Do you want to resize image?", CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        SelectedImageType = RESIZE;
                    }
                    else
                    {
                        SelectedImageType = NO_CHANGE;
                    }

                }

                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                var dialog = openFileDialog.ShowDialog();
                if (dialog != true)
                {
                    return;
                }

                // A temp copy with the same name left by an earlier upload is deleted first, so
                // the resized image can be written to that path.
                var newFile = Path.Combine(_fileConfig.SystemFilePath + "\\Temp", Path.GetFileName(openFileDialog.FileName));

                if (File.Exists(newFile))
                {
                    File.Delete(newFile);
                }

                // newFile is passed by ref so that Resize can replace it with the source path when
                // no scaling is needed, for example for a 200 by 80 image.
                if (SelectedImageType == RESIZE)
                {
                    // resize image
                    Resize(openFileDialog.FileName, ref newFile, 222, 94);
                }
                else
                {
                    newFile = openFileDialog.FileName;
                }

                if (dialog == true)
                {
                    CompanyLogo = Aldavel.WPFBasedCommon.ConvertToBitmapImage(newFile);

                    _logo1ByteArray = System.IO.File.ReadAllBytes(newFile);
                }
            }
            catch (Exception ex)
            {
                NotificationProvider.Error(CommonInfo.Caption, ("Some issue witht the image."));
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same flow as UploadImage, but for the stamp image, using SelectedStampImageType and a 96
        /// by 96 limit.
        /// </summary>
        public void UploadStampImage(object parameter)
        {
            try
            {

                if (SelectedStampImageType == SELECT_ACTION)
                {
                    if (MessageBox.Show("Do you want to resize image?", CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        SelectedStampImageType = RESIZE;
                    }
                    else
                    {
                        SelectedStampImageType = NO_CHANGE;
                    }

                }

                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                var dialog = openFileDialog.ShowDialog();
                if (dialog != true)
                {
                    return;
                }

                var newFile = Path.Combine(_fileConfig.SystemFilePath + "\\Temp", Path.GetFileName(openFileDialog.FileName));

                if (File.Exists(newFile))
                {
                    File.Delete(newFile);
                }

                // With a 96 by 96 box, a 300 by 300 stamp is scaled to 96 by 96, and a 50 by 50
                // stamp is used as it is.
                if (SelectedStampImageType == RESIZE)
                {
                    // resize image
                    Resize(openFileDialog.FileName, ref newFile, 96, 96);
                }
                else
                {
                    newFile = openFileDialog.FileName;
                }

                if (dialog == true)
                {

                    StampLogo = Aldavel.WPFBasedCommon.ConvertToBitmapImage(newFile);
                    _logo1ByteArrayStamp = System.IO.File.ReadAllBytes(newFile);
                }
            }
            catch (Exception ex)
            {
                NotificationProvider.Error(CommonInfo.Caption, ("Some issue witht the image."));
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Shrinks only the sides that exceed the box and writes the result to outputPath; if no
        /// side exceeds it, outputPath is set to srcPath. With a 222 by 94 box: 500 by 300 becomes
        /// 222 by 94, 500 by 50 becomes 222 by 50, 100 by 300 becomes 100 by 94, and 100 by 50
        /// keeps the source. The aspect ratio is not kept. A side exactly equal to the limit, such
        /// as 500 by 94, falls to the last branch. Failures show a notification only.
        /// </summary>
        public static void Resize(string srcPath, ref string outputPath, int width, int height)
        {
            try
            {
                System.Drawing.Image img = System.Drawing.Image.FromFile(srcPath);
                if (img.Width > width && img.Height > height)
                {
                    //resize both width and height
                    Resize(img, width, height).Save(outputPath);
                }
                else if (img.Width > width && img.Height < height)
                {
                    /// resize width only
                    Resize(img, width, img.Height).Save(outputPath);
                }
                else if (img.Width < width && img.Height > height)
                {
                    /// resize height only
                    Resize(img, img.Width, height).Save(outputPath);
                }
                else
                {
                    outputPath = srcPath;
                }
            }
            catch(Exception Ex)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Some issue with resizing of image.");
            }
        }

        /// <summary>
        /// Draws the whole source image stretched into a new bitmap of width by height, keeping the
        /// source DPI. SourceCopy and the high-quality bicubic settings control the drawing. The
        /// TileFlipXY wrap mode mirrors edge pixels while sampling, so the borders do not pick up a
        /// faint outline from outside the image. The returned bitmap belongs to the caller.
        /// </summary>
        public static System.Drawing.Bitmap Resize(System.Drawing.Image image, int width, int height)
        {
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        private BitmapImage _companyLogo;

        /// <summary>
        /// Display copy of the logo. The saved value is _logo1ByteArray, so the two must change
        /// together, as they do in the upload, delete and OnEdit paths.
        /// </summary>
        public BitmapImage CompanyLogo
        {
            get
            {
                return _companyLogo;
            }

            set
            {
                SetProperty(ref _companyLogo, value);
            }
        }

        private BitmapImage _stampLogo;

        /// <summary>
        /// Display copy of the stamp; it is paired with _logo1ByteArrayStamp in the same way as
        /// CompanyLogo.
        /// </summary>
        public BitmapImage StampLogo
        {
            get
            {
                return _stampLogo;
            }

            set
            {
                SetProperty(ref _stampLogo, value);
            }
        }

        #endregion

        /// <summary>
        /// Replaces the base action with one that does nothing and reports success.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        /// <summary>
        /// When true, Close asks for confirmation before leaving without saving.
        /// </summary>
        public bool _isEdited = false;

        private void SetIsEditedValue(bool value)
        {
            _isEdited = value;
        }

        /// <summary>
        /// Refuses to close while ListCompanies returns no company, so the form cannot be left
        /// before one company exists. With _isEdited set, the user must confirm leaving without
        /// saving, and answering No keeps the window open.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (_manageCompanyInformation.ListCompanies(0, 10, "").Count == 0)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Please fill the company information.");
                return false;
            }

            if (_isEdited)
            {

                if (MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    return CloseFinally(parameter);
                }
                return false;
            }
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Closes the passed Window directly; with a null parameter it sets the base
        /// CloseWindowFlag instead. A non-null parameter that is not a Window closes nothing, yet
        /// the method still returns true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window)
                {
                    ((Window)parameter).Close();
                }
            }
            else
                CloseWindowFlag = true;

            return true;
        }

        /// <summary>
        /// Called from the GSTNumber setter before the new number is stored. It returns early for
        /// an empty number or for the number the record was loaded with, and it reports an invalid
        /// number. Otherwise the lookup fills Address with building, street and locality joined by
        /// single spaces, then Pincode and Name. Any failure, including a missing part of the
        /// response, is only logged, and fields set before the failure keep their new values.
        /// </summary>
        private void GetDetail(string gstNumber)
        {
            try
            {
                if (string.IsNullOrEmpty(gstNumber))
                {
                    return;
                }

                if (oldCompamyGSTNumber == gstNumber)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(gstNumber) && !GSTINValidator.validGSTIN(gstNumber))
                {
                    NotificationProvider.Error("Error", "Not a valid GST  number");
                    return;
                }

                if (string.IsNullOrEmpty(gstNumber))
                {
                    return;
                }

                NotificationProvider.Info("Aldavel", "Fethcing detail.");
                Aldavel.Service.UiServices.SetBusyState();
                var gstinSearch = new GSTINSearch(new FileConfigGst());
                GSTRAPI.GSTIN.GSTUserModel gstUserModel = gstinSearch.GetGSTUserDetail(gstNumber);
                Address = gstUserModel.PRADR.addr.bnm + " " + gstUserModel.PRADR.addr.st + " " + gstUserModel.PRADR.addr.loc;
                Pincode = gstUserModel.PRADR.addr.pncd;
                var stateName = gstUserModel.PRADR.addr.stcd;
                Name = gstUserModel.tradeNam;
                // The state in the response must match a key of GetAllStates exactly; otherwise
                // SelStateCode keeps its previous value.
                if (CommonFunc.GetAllStates().Keys.Contains(stateName))
                {
                    SelStateCode = CommonFunc.GetStateCodeByName(stateName);
                }
            }
            catch (Exception ex)
            {
                log.Error("GetUserDetail--" + ex.Message);
            }
        }
    }
}
