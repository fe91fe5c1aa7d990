/*
 * Runs the licence renewal dialog. It collects the buyer's details, the trial or licence choice
 * and the single or multi user choice. On OK, DoRenew calls Renew, which checks the network,
 * applies the chosen software type, validates the input and reads a device id on 64-bit systems.
 * Renew then branches to RenewTrialVersion or RenewLicenseVersion. Both point
 * IInventoryKeyRepository at a sheet, write an InventoryKey row, resolve a Google Drive folder for
 * the mobile number and record it in common_setting.xml. The OTP button first sends a code over
 * WhatsApp and then becomes a verify button. The user-type radio command swaps the _manageLogin
 * implementation and the global useWebDatabase flag, and validation refuses OK until that choice
 * is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using GoogleDriveHelper.GoogleDrive;
using GoogleSheetHelper.Models;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using UnitOfWorkDemo.Core.Models.Client;
using UnitOfWorkDemo.Infrastructure.Repositories;
using WhatsappSender;
using Aldavel.Model.Command;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.InputDialogue;
using QuaraLix;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Bound as the data context of the renew window. RenewWindow must be assigned by the caller,
    /// because both OK and Cancel use it to close the window.
    /// </summary>
    class RenewViewModel : BindableBase
    {
        /// <summary>
        /// Holds the running licence state: key, mobile, start date and software type. Renewal
        /// overwrites these, and callers read them after the dialog closes.
        /// </summary>
        private IExpire _expire;
        private readonly IInventoryKeyRepository _inventoryRepository;
        private bool _isLicensedChecked;
        private bool _showSoftwareType;
        public string _otp;
        public bool _showOTP;
        private SheetDetail _sheetDetail;
        private bool _isTrialButtonEnabled;
        public string _agentId;
        private ICommand _click_OkCommand;
        private bool _isSingleUser;
        private bool _isMultiUser;
        private ICommand _sendOTPCommand;
        /// <summary>
        /// The inventory row being created or updated. It is set only by the trial or licence path
        /// and is read later by OpenNewUserWindow, so that method depends on a successful Renew
        /// having run first.
        /// </summary>
        private InventoryKey _keyEntity;
        /// <summary>
        /// On the machine whose name equals CommonInfo.MachineName, the form fields start with
        /// placeholder values so it can be submitted without typing; on other machines they start
        /// empty.
        /// </summary>
        private string _name = Environment.MachineName == CommonInfo.MachineName? "Name":"";
        private string _address= Environment.MachineName == CommonInfo.MachineName ? "Address" : "";
        private string _key = Environment.MachineName == CommonInfo.MachineName ? "" : "";
        private string _mobileNumber = Environment.MachineName == CommonInfo.MachineName ? "9876500000" : "";
        /// <summary>
        /// Counts wrong OTP entries across clicks. It is never reset, so the third wrong entry in
        /// the dialog's lifetime ends the process.
        /// </summary>
        private int _tryCount;
        /// <summary>
        /// Set only by the verify branch of SendOTPAction and checked by RenewLicenseVersion.
        /// </summary>
        private bool isOTPVerified;
        /// <summary>
        /// The code generated and sent by SendOTPAsync; VerifyOTP compares it with _otp, which the
        /// user types.
        /// </summary>
        private string _mobileOTP;
        /// <summary>
        /// The button text doubles as state. SendOTPAction compares it with this exact literal to
        /// choose between sending and verifying, so the two strings must change together.
        /// </summary>
        private string _sendOTP = "Send OTP on WhatsApp";
        private ICommand _click_CancelCommand;
        private IManageLogin _manageLogin;
        private ICommonFuncDI _commonFuncDI;
        private IFileConfig _fileConfig;

        private IManagePartners _managePartners;
        private IManageTransactions _manageTransactions;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;

        /// <summary>
        /// Built once in the constructor, so it keeps the _manageLogin instance that existed then
        /// even if RadioButtonUserChecked later replaces the field.
        /// </summary>
        private SyncHelper _syncHelper;
        private readonly IServiceProvider _serviceProvider;
        private IMemoryCache _memoryCache;

        /// <summary>
        /// Filled from the key entity near the end of the licence path, whether or not the write
        /// succeeds.
        /// </summary>
        public string GoogleDriveFolderId { get; set; }
        public string GoogleDriveFileId { get;set; }
        /// <summary>
        /// Set only after a successful licence write: Trial when the stored type string is "Trial",
        /// otherwise License.
        /// </summary>
        public SoftwareType SoftwareType { get; set; }
        public bool IsLicensedChecked
        {
            get => _isLicensedChecked; 
            set => SetProperty(ref this._isLicensedChecked, value);
        }

        public string SendOTPText
        {
            get => _sendOTP;
            set => SetProperty(ref this._sendOTP, value);
        }

        public bool ShowSoftwareType
        {
            get => _showSoftwareType;
            set => SetProperty(ref this._showSoftwareType, value);
        }

        public Window RenewWindow { get; set; }
        /// <summary>
        /// Config key that RadioButtonUserChecked writes "true" or "false" under.
        /// </summary>
        private string KeyMultiUser = "MultiUser";

        public RenewViewModel(IExpire expire, IInventoryKeyRepository inventoryRepository, SheetDetail sheetDetail, IManageLogin manageLogin, IManagePartners managePartners, IManageTransactions manageTransactions,
            IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IFileConfig fileConfig,IServiceProvider serviceProvider,IMemoryCache memoryCache)
        {
            _serviceProvider = serviceProvider;
            _expire = expire;
            _inventoryRepository = inventoryRepository;
            IsTrialButtonEnabled = true;
            _sheetDetail = sheetDetail;
            _manageLogin = manageLogin;
            _fileConfig = fileConfig;
            _managePartner = managePartners;
            _manageTransactions = manageTransactions;
            _manageProducts = manageProducts;
            _manageCompanyInformation = manageCompanyInformation;
            _syncHelper = new SyncHelper(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
            _memoryCache = memoryCache;
            // A non-trial install has Licensed pre-checked and the type choice hidden. A trial
            // install shows the choice and leaves Licensed unchecked, so ValidationRenewal demands
            // a trial or licence pick.
            if (expire.SoftwareType != SoftwareType.Trial)
            {
                IsLicensedChecked = true;
                ShowSoftwareType = false;
            }
            else
            {
                IsLicensedChecked = false;
                ShowSoftwareType = true;
            }

            _commonFuncDI = new CommonFuncDI();

        }

        /// <summary>
        /// Null is normalised to an empty string on read, so bound text never sees null.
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
        public string OTP
        {
            get
            {
                return _otp;
            }
            set
            {
                SetProperty(ref _otp, value);
            }
        }

        public bool ShowOTP
        {
            get
            {
                return _showOTP;
            }
            set
            {
                SetProperty(ref _showOTP, value);
            }
        }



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
        /// A non-empty key disables the trial button, and clearing it re-enables the button. The
        /// trim writes the backing field directly after SetProperty, so the _key used by renewal is
        /// trimmed, but no further change notification is raised.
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
                if (!string.IsNullOrEmpty(value))
                {
                    IsTrialButtonEnabled = false;
                }
                else
                {
                    IsTrialButtonEnabled = true;
                }
                SetProperty(ref _key, value);
                if(_key != null)
                {
                    _key = _key.Trim();
                }
            }
        }

        public bool IsTrialButtonEnabled 
        {
            get
            {
                return _isTrialButtonEnabled;
            }
            set
            {
                SetProperty(ref _isTrialButtonEnabled, value);
            }
        }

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

        public string AgentId
        {
            get
            {
                if (_agentId == null)
                {
                    _agentId = "";
                }
                return _agentId;
            }
            set
            {
                SetProperty(ref _agentId, value);
            }
        }
        /// <summary>
        /// Created lazily over DoRenew, so every binding shares the same command instance until the
        /// setter replaces it.
        /// </summary>
        public ICommand Click_OkCommand
        {
            get 
            {
                if(_click_OkCommand == null)
                {
                    _click_OkCommand = new AsyncRelayCommand(DoRenew);
                }
                return _click_OkCommand;
            }
            set
            {
                SetProperty(ref _click_OkCommand, value);
            }
        }

        public bool IsSingleUser
        {
            get => _isSingleUser; 
            set => SetProperty(ref this._isSingleUser, value);
        }

        public bool IsMultiUser
        {
            get => _isMultiUser;
            set => SetProperty(ref _isMultiUser, value);
        }

        public ICommand SendOTPCommand
        {
            get
            {
                if (_sendOTPCommand == null)
                {
                    _sendOTPCommand = new RelayCommand(SendOTPAction);
                }
                return _sendOTPCommand;
            }
            set
            {
                SetProperty(ref _sendOTPCommand, value);
            }
        }

        /// <summary>
        /// The first click sends a code. Later clicks verify it, because SendOTPAsync changes the
        /// button text before it reaches its first await.
        /// </summary>
        private void SendOTPAction(object obj)
        {


            try
            {
                if (SendOTPText == "Send OTP on WhatsApp")
                {
                    // Started without awaiting. The OTP box and the button text switch
                    // synchronously inside SendOTPAsync, while the network send finishes in the
                    // background.
                    _ = SendOTPAsync(_mobileNumber);
                }
                else
                {
                    // VerifyOTP may end the process on the third wrong code.
                    isOTPVerified = VerifyOTP();
                    if (isOTPVerified)
                    {
                        // After verification the button is disabled, so no further send or verify
                        // can happen from it.
                        SendOTPText = "OTP Verified";
                        IsOTPButtonEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the busy cursor and awaits Renew. On success it may open user setup, stores the
        /// mobile number and sets DialogResult, which closes a window shown with ShowDialog.
        /// Exceptions rethrown by Renew are only logged here, so the window stays open.
        /// </summary>
        private async Task DoRenew(object param)
        {
            try
            {
                UiServices.SetBusyState();
                bool result = await Renew(param);

                if (result)
                {
                    // The multi-user setting is compared as the literal string "true".
                    if (_fileConfig.IsMultiUser == "true")
                        OpenNewUserWindow();

                    _expire.Mobile = _mobileNumber;
                    // Stores the number without the country prefix; for example "+919876500000"
                    // becomes "9876500000".
                    CommonInfo.StoreMobileNumberForDatabase = _mobileNumber.Replace("+91", "");
                    RenewWindow.DialogResult = result;
                }
            }
            catch (Exception ex)
            {
                log.Error("Renew " + ex.Message);
            }
        }
        /// <summary>
        /// Requires _keyEntity from a completed renewal. Enum.Parse throws if the stored type
        /// string is not a SoftwareType name.
        /// </summary>
        private void OpenNewUserWindow()
        {
            UiServices.SetBusyState();
            SoftwareType softwareType = (SoftwareType)Enum.Parse(typeof(SoftwareType), _keyEntity.SoftwareType);

            log.Debug("User datatable is empty. => Opening new user window.");
            // When users already exist, the client record is updated without showing a window.
            // Otherwise a modal window asks the first user for credentials.
            if (!_manageLogin.IsEmptyUserDatabase())
            {
                NewUserViewModel newUserViewModel = new NewUserViewModel(_manageLogin, true, _mobileNumber)
                {
                    Key = this._key,
                    SoftwareType = softwareType,
                    StartDate = _keyEntity.StartDate,
                    EndDate = _keyEntity.EndDate
                };
                // The view model is used only to update the client record for this mobile number;
                // no window is created for it.
                newUserViewModel.UpdateClient(_mobileNumber, null);
            }
            else
            {
                NotificationProvider.Info("Welcome First User!", "Please, set a username and a password.");
                var newUserWindow = new NewUserWindow(_manageLogin, true, false, _mobileNumber, this._key, this._keyEntity.StartDate, this._keyEntity.EndDate, softwareType);

                Aldavel.ViewModel.CommonAldavel.TopMostWindow(newUserWindow);
                bool? dialogueResult = newUserWindow.ShowDialog();

                // Logs when the dialog reports success but the user table is still empty
                // afterwards.
                if (dialogueResult.GetValueOrDefault() && _manageLogin.IsEmptyUserDatabase())
                {
                    log.Debug("User wasn't added.");
                }
            }
        }
        /// <summary>
        /// The order is network check, apply the radio choice, validate, read the device id, then
        /// the type-specific path. The type must be applied before validation because the key
        /// requirement depends on it.
        /// </summary>
        private async Task<bool> Renew(object parameter)
        {
            log.Debug("Renew Ok button");
            try
            {
                if (!_expire.CheckNet())
                {
                    // MessageBox is raised on the UI thread through the dispatcher, and the method
                    // then reports failure.
                    Aldavel.App.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("Internet is not connected in machine.For Renewal internet must be there.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                        return;
                    });

                    return false;
                }

                // The radio text must be an exact enum name such as "Trial" or "License". Any
                // other text makes Enum.Parse throw, and the catch below reports the error and
                // rethrows.
                if (!string.IsNullOrEmpty(_radioButtonContent))
                {
                    SoftwareType softwareType = (SoftwareType)Enum.Parse(typeof(SoftwareType), _radioButtonContent);
                    _expire.SoftwareType = softwareType;
                }
                if (!ValidationRenewal())
                {
                    return false;
                }
                // deviceId stays null on 32-bit systems. The trial lookup then queries with null,
                // and the licence path skips the device lookup.
                string deviceId = null;
                if (Environment.Is64BitOperatingSystem)
                {
                     deviceId = CommonFunc.GetDeviceId();
                }

                if (_expire.SoftwareType == SoftwareType.Trial)
                {
                    log.Error("Trial version renewing start " + _expire.SoftwareType.ToString());
                    return await RenewTrialVersion(deviceId);
                }
                else
                {
                    log.Info("License version renewing start");
                    return await RenewLicenseVersion(deviceId);
                }

            }
            catch (Exception ex)
            {
                // The error is logged and shown as a notification, then rethrown to DoRenew, which
                // logs it again.
                log.Error("Renew error.", ex);
                NotificationProvider.Error("Renew error", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Refuses a new trial when this device already has trial rows that do not qualify, and
        /// otherwise appends a fresh trial row.
        /// </summary>
        private async Task<bool> RenewTrialVersion(string deviceId)
        {
            _inventoryRepository.SheetName = this._sheetDetail.TrialSheetName;
            _inventoryRepository.SpreadSheetId = _sheetDetail.SheetId;
            List<InventoryKey> inventoryKeys = this._inventoryRepository.GetByDeviceId(deviceId, false);
            // Only trial renewals reach this method, so this picks TrialVersionDuration.
            int duration = this._expire.SoftwareType == SoftwareType.Trial ? Constant.TrialVersionDuration : Constant.LicensedVersionDuration;
            // A row started fewer days ago than the duration, with an agent other than "DEMO",
            // lets the method continue. If rows exist but none qualifies, or the agent is "DEMO",
            // it refuses. With no rows at all, it continues.
            if (inventoryKeys != null && inventoryKeys.Where(x => DateTime.Now.Subtract(x.StartDate).Days < duration).FirstOrDefault() != null && this._agentId != "DEMO")
            {
                log.Info("Device Id : " + deviceId);
            }else if(inventoryKeys != null && inventoryKeys.Count > 0)
            {
                MessageBox.Show("Trial already expired on this machine.Please purchase key from https://software-vendor.example/pricing", Common.CommonInfo.Caption);
                return false;
            }
            
            _keyEntity = new InventoryKey();

            if (_keyEntity == null)
            {
                return false;
            }

            if(!string.IsNullOrEmpty(_keyEntity.Name?.Trim()))
            {
                MessageBox.Show("This key is already in use.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                return false;
            }
            // Trial rows use a fixed id, name and address; the key may be empty.
            _keyEntity.Id = "1";
            _keyEntity.Name = "Trial";
            _keyEntity.Address = "Address";
            _keyEntity.StartDate = DateTime.Now;
            // On this path the type is Trial, so the end date is now plus TrialVersionDuration.
            _keyEntity.EndDate = _expire.SoftwareType != SoftwareType.Trial ? DateTime.Now.AddDays(Constant.LicensedVersionDuration) : DateTime.Now.AddDays(Constant.TrialVersionDuration);
            _keyEntity.KeyValue = _key;
            _keyEntity.MobileNumber = _mobileNumber.Replace("+91", "");
            _keyEntity.IsPaymentReceived = true;
            _keyEntity.AgentId = _agentId;
            _keyEntity.DeviceId = deviceId;

            // Blank Drive ids make AddInfoInGoogleDrive look up or create the folder by mobile
            // number.
            _keyEntity.GoogleDriveFileId = "";
            _keyEntity.GoogleDriveFolderId = "";

            _expire.Key = _key;
            _keyEntity.SoftwareType = _expire.SoftwareType.ToString();

            if (_keyEntity.InstallationDate == DateTime.MinValue)
            {
                _keyEntity.InstallationDate = DateTime.Now;
            }
            // Post appends a new row. The Drive step below runs whatever Post returns, and the
            // result reflects Post alone.
            bool bUpdated = _inventoryRepository.Post(_keyEntity);

            await AddInfoInGoogleDrive(_keyEntity.GoogleDriveFolderId);

            return bUpdated;
        }

        /// <summary>
        /// Picks the folder in this order: the given id, then an existing subfolder named by the
        /// mobile number without +91, then a new folder created under InitGoogleDrive.folderId. The
        /// search runs even when an id is given.
        /// </summary>
        private async Task AddInfoInGoogleDrive(string googleDriveFolderId)
        {
            SearchFiles searchFiles = new SearchFiles();
            string subfolderId = await searchFiles.IsDirectoryExistAsync(_mobileNumber.Replace("+91",""), true);

            string folderId = null;
            if(string.IsNullOrEmpty(googleDriveFolderId))
            {
                if (subfolderId == null)
                {

                    UploadOnGoogleDrive uploadOnGoogleDrive = new UploadOnGoogleDrive();
                    folderId = await uploadOnGoogleDrive.CreateFolderAsync(InitGoogleDrive.folderId, _mobileNumber.Replace("+91", ""));
                }
                else
                {
                    folderId = subfolderId;
                }
            }
            else
            {
                folderId = googleDriveFolderId;
            }
          
            AddFolderInfoInXml(folderId);
        }

        /// <summary>
        /// Loads common_setting.xml, or starts an empty Document root when the file is absent, then
        /// records the folder id and mobile number on the GoogleDriveFolderInfo entry and saves the
        /// file back to the same path.
        /// </summary>
        private void AddFolderInfoInXml(string folderId)
        {
            XmlDocument doc = new XmlDocument();
            string fullPath = CommonInfo.SystemFilePath + @"//" + "common_setting.xml";
            if (File.Exists(fullPath))
            {
                doc.Load(fullPath);
            }
            else
            {
                doc.LoadXml("<Document></Document>");
            }

            XmlNode node = doc.DocumentElement.SelectSingleNode("Application");
            if (node == null)
            {
                node = doc.CreateElement("Application");

            }
            _commonFuncDI.SetAttributeValue(doc, node, "GoogleDriveFolderInfo", folderId, "GoogleDriveFolderId");
            _commonFuncDI.SetAttributeValue(doc, node, "GoogleDriveFolderInfo", _mobileNumber, "GoogleDriveFolderName");
            doc.Save(fullPath);
        }

        /// <summary>
        /// Binds the key to this machine and mobile number. A key already installed elsewhere must
        /// match the stored mobile number and gains this device id. A first install fills the row
        /// and, in single-user mode, syncs the database to obtain Drive ids.
        /// </summary>
        private async Task<bool> RenewLicenseVersion(string deviceId)
        {
            string fileId = null,
               folderId = null;

            log.Info("Device Id : " + deviceId);

            // With the web database on, the client id is resolved from the mobile number, or
            // cleared when no client matches.
            if (BusinessLayer.CommonBusniess.useWebDatabase)
            {
                ClientDTO client = _manageLogin.ClientsGetByMobile(_mobileNumber);
                if (client != null)
                {
                    CommonInfo.ClientId = client.Id;
                }
                else
                {
                    CommonInfo.ClientId = null;
                }
            }
            _inventoryRepository.SheetName = this._sheetDetail.LicenseSheetName;
            _inventoryRepository.SpreadSheetId = _sheetDetail.SheetId;
            InventoryKey inventoryKey = null;
            if (!string.IsNullOrEmpty(deviceId))
            {
                inventoryKey = _inventoryRepository.GetByDeviceId(deviceId, _key);

            }
            if (inventoryKey == null)
            {
                inventoryKey = this._inventoryRepository.Get(_key);
            }
            log.Info($"Inventory Fetched ");

            // The row is fetched by key alone. A missing key returns false with no message.
            _keyEntity = _inventoryRepository.Get(_key);
            log.Info("Key Fetched");

            if (_keyEntity == null)
            {
                return false;
            }

            // OTP is demanded only for numbers without the +91 prefix. For example, "9876500000"
            // needs a verified code, while "+919876500000" skips the check.
            if (!_mobileNumber.StartsWith("+91"))
            {
                if (string.IsNullOrEmpty(_mobileOTP))
                {
                    System.Windows.MessageBox.Show("OTP is mandatory.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                    return false;
                }
                if (!isOTPVerified)
                {
                    System.Windows.MessageBox.Show("Please Verify OTP First.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                    return false;
                }
            }

            // An installed key, one with InstallationDate set, must belong to the same mobile
            // number. AlreadyInstalled shows the message when it does not.
            if (_keyEntity.InstallationDate != DateTime.MinValue && !AlreadyInstalled(_keyEntity))
            {
                log.Info("Inside If");
                return false;
            }
            log.Info("Step 1");
            // Reinstall branch: appends this device id. Multi-user mode then looks up the client
            // by the stored mobile, and single-user mode writes the row's Drive folder and file
            // ids into the XML settings.
            if (_keyEntity.InstallationDate != DateTime.MinValue)
            {
                log.Info("if (!string.IsNullOrEmpty(keyEntity.DeviceId))");
                AddAnotherMachine(_keyEntity);

                if (_fileConfig.IsMultiUser == "true")
                {
                    CommonInfo.ClientId = _manageLogin.ClientsGetByMobile(_keyEntity.MobileNumber)?.Id;
                }
                else
                {
                    var googleDriveHelper = new GoogleDriveHelperNew();

                    // Only the file name of this database path is stored alongside the Drive file
                    // id.
                    string fullPathName = _fileConfig.SystemFilePath + @"\" + Common.CommonInfo.GetDatabaseName() + ".db";
                    this._syncHelper.AddFolderInfoInXml(_keyEntity.GoogleDriveFolderId, _keyEntity.MobileNumber);
                    this._syncHelper.AddFileInfoInXml(Path.GetFileName(fullPathName), _keyEntity.GoogleDriveFileId);
                }

            }
            else
            {
                // Only the exact string "false" triggers the sync; otherwise fileId and folderId
                // stay null.
                if (_fileConfig.IsMultiUser == "false")
                {
                    (fileId, folderId) = await this.GetFileId(fileId, folderId);
                }



                // An empty name falls back to the Windows user name.
                _keyEntity.Name = string.IsNullOrEmpty(this._name) ? Environment.UserName : this._name;
                _keyEntity.Address = this._address;
                _keyEntity.StartDate = DateTime.Now;
                // Renew sends only non-trial types here, so the end date is now plus
                // LicensedVersionDuration.
                _keyEntity.EndDate = this._expire.SoftwareType != SoftwareType.Trial ? DateTime.Now.AddDays(Constant.LicensedVersionDuration) : DateTime.Now.AddDays(Constant.TrialVersionDuration);
                _keyEntity.KeyValue = this._key;
                _keyEntity.MobileNumber = this._mobileNumber.Replace("+91", "");
                _keyEntity.IsPaymentReceived = true;
                _keyEntity.AgentId = this._agentId;
                _keyEntity.DeviceId = deviceId;
                _expire.Key = _key;
                // Drive ids already on the row win over the ones from the sync.
                if(string.IsNullOrEmpty(_keyEntity.GoogleDriveFileId))
                {
                    _keyEntity.GoogleDriveFileId = fileId;
                }
                if (string.IsNullOrEmpty(_keyEntity.GoogleDriveFolderId))
                {
                    _keyEntity.GoogleDriveFolderId = folderId;
                }

                _keyEntity.SoftwareType = _expire.SoftwareType.ToString();
                // In this branch InstallationDate is still MinValue, so it is stamped with the
                // current time.
                if(_keyEntity.InstallationDate == DateTime.MinValue)
                {
                    _keyEntity.InstallationDate = DateTime.Now;

                }
            }
            this.GoogleDriveFolderId = _keyEntity.GoogleDriveFolderId ;
            this.GoogleDriveFileId = _keyEntity.GoogleDriveFileId;

            log.Info("Key Entity Updated Start");
            // Put overwrites the row at RowId. On success the Drive folder info is refreshed; on
            // failure the customer care numbers are shown.
            bool bUpdated = _inventoryRepository.Put(_keyEntity.RowId, _keyEntity);
            log.Info("Key Entity Updated Complete");
            if (bUpdated)
            {
                this.SoftwareType = _keyEntity.SoftwareType == SoftwareType.Trial.ToString() ? SoftwareType.Trial : SoftwareType.License;
                await this.AddInfoInGoogleDrive(_keyEntity?.GoogleDriveFolderId);
            }
            else
            {
                MessageBox.Show("Some issue in renewal. Please contact at " + Common.CommonInfo.CustomerCareNumber1 + "," + Common.CommonInfo.CustomerCareNumber2);
            }
            return bUpdated;
        }

        /// <summary>
        /// The incoming arguments are not used as inputs. The mobile number is set for the database
        /// first, and then both ids are read back from common_setting.xml after SyncDatabaseAsync,
        /// so they reflect what that sync left in the file.
        /// </summary>
        private async Task<(string, string)> GetFileId(string fileId, string folderId)
        {
            CommonInfo.StoreMobileNumberForDatabase = _mobileNumber.Replace("+91", "");

            await this._syncHelper.SyncDatabaseAsync();

            fileId = _commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveFileId");
            folderId = _commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFolderInfo", "GoogleDriveFolderId");

            return (fileId, folderId);
        }

        /// <summary>
        /// A match returns true. A mismatch increments _tryCount: the first miss shows "2 Attempt
        /// Left", the second "1 Attempt Left", and the third calls Environment.Exit(0). With no
        /// code sent yet, it returns false without counting.
        /// </summary>
        private bool VerifyOTP()
        {
            
            if (!string.IsNullOrEmpty(_mobileOTP))
            {
                if (_mobileOTP == _otp)
                {
                    return true;
                }
                _tryCount++;
                if (_tryCount < 3)
                {
                    MessageBox.Show($"Wrong OTP. {3 - _tryCount} Attempt Left.", Common.CommonInfo.Caption);
                    return false;
                }

                Environment.Exit(0);
                return false;

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Device ids are joined with '|'. For example, "A" plus a new "B" gives "A|B", and a null
        /// DeviceId gives "|B". The presence test is a substring check on the joined string. On
        /// 32-bit systems the method returns before changing anything.
        /// </summary>
        private void AddAnotherMachine(InventoryKey keyEntity)
        {
            string deviceId = null;
            if (Environment.Is64BitOperatingSystem)
            {
                 deviceId = CommonFunc.GetDeviceId();
            }
            else
            {
                return;
            }

            if(keyEntity.DeviceId == null || !keyEntity.DeviceId.Contains(deviceId))
            {
                keyEntity.DeviceId = keyEntity.DeviceId + '|' + deviceId;
            }
            log.Info("In AddAnotherMachine");
            CommonInfo.StoreMobileNumberForDatabase = keyEntity.MobileNumber;
        }

        /// <summary>
        /// Copies the stored key, mobile and start date into _expire before comparing, so _expire
        /// holds them even when the check fails. The comparison strips +91 from the typed number.
        /// </summary>
        private bool AlreadyInstalled(InventoryKey keyEntity)
        {
            _expire.Key = keyEntity.KeyValue;
            _expire.Mobile = keyEntity.MobileNumber;
            _expire.StartDate = keyEntity.StartDate;

            log.Info("Already Installed in some other machine.");
                if (keyEntity.MobileNumber != _mobileNumber.Replace("+91", ""))
                {
                    MessageBox.Show("This key is already in use with different mobile number. If you want to use the same key, please put the same mobile number.", Common.CommonInfo.Caption);
                    return false;
                }

            return true;
        }
        /// <summary>
        /// The five-digit code is stored before sending. The button switches to verify mode before
        /// the network call, and send failures propagate to the caller.
        /// </summary>
        private async Task SendOTPAsync(string mobileNumber)
        {
            try
            {
                List<string> parameters = new List<string>();
                string randomString = GenerateSecureOTP(5);
                _mobileOTP = randomString;
                parameters.Add(randomString);
                ShowOTP = true;
                SendOTPText = "Verify OTP";

                WhatsAppServiceUsingMeta whatsAppHelper = new WhatsAppServiceUsingMeta();
                await whatsAppHelper.SendWhatsAppOTPAsync(mobileNumber, "<WHATSAPP_OTP_SECRET>", parameters);
            }
            catch (Exception)
            {

                throw;
            }
        }
        private string ShowOTPDialogue(string mobileNumber)
        {
            var vm = new InputDialogViewModel(" Please Enter OTP sent on Mobile (***" + (mobileNumber).Substring(7, mobileNumber.Length - 7) + ")", "OTP Verification");

            var dialog = new Aldavel.Views.InputDialogue.InputDialogueView
            {
                DataContext = vm
            };
            vm.CloseAction = result => dialog.DialogResult = result;

            Aldavel.ViewModel.CommonAldavel.TopMostWindow(dialog);
            bool? dialogueResult = dialog.ShowDialog();

            if (dialogueResult.GetValueOrDefault())
            {
                return vm.Input;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each digit comes from one random byte modulo 10; for example, byte 237 gives '7'.
        /// Leading zeros are kept, so the result always has exactly length characters.
        /// </summary>
        public string GenerateSecureOTP(int length = 5)
        {
            const string digits = "0123456789";
            char[] otp = new char[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] data = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    rng.GetBytes(data);
                    int index = data[0] % digits.Length;
                    otp[i] = digits[index];
                }
            }
            return new string(otp);
        }

        private void UpdateTrialSheetForBought(string deviceId)
        {
            InventoryKey inventoryKey = this._inventoryRepository.GetByDeviceId(deviceId, false).FirstOrDefault();
            this._inventoryRepository.Put(inventoryKey.RowId, inventoryKey);
        }

        /// <summary>
        /// The radio checks return at once. The remaining checks accumulate, so several messages
        /// can appear in one click. As a side effect, spaces are removed from _mobileNumber. The
        /// number is validated without +91 against country code "91", and a key is required for
        /// every type except Trial.
        /// </summary>
        private bool ValidationRenewal()
        {
            bool blnIsValid = true;

            // A trial or licence pick is needed only when Licensed is not already checked.
            if (string.IsNullOrEmpty(_radioButtonContent) && !this.IsLicensedChecked)
            {
                MessageBox.Show("Please select Trial or License.", Common.CommonInfo.Caption);
                return false;
            }

            if (string.IsNullOrEmpty(_radioButtonUserContent))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please select Multi User or Single User.");
                return false;
            }

            if (string.IsNullOrEmpty(_mobileNumber))
            {
                MessageBox.Show("Mobile number is required.", Common.CommonInfo.Caption);
                blnIsValid = false;
            }

            _mobileNumber = _mobileNumber.Replace(" ", "");
            if (!string.IsNullOrEmpty(_mobileNumber) && !CommonFunc.IsValidMobileNumber(_mobileNumber.Replace("+91",""), "91"))
            {
                MessageBox.Show("Mobile number is not valid.", Common.CommonInfo.Caption);
                blnIsValid = false;
            }

            if (string.IsNullOrEmpty(_key) && this._expire.SoftwareType != SoftwareType.Trial)
            {
                MessageBox.Show("Key is required. To buy key please visit https://software-vendor.example/pricing", Common.CommonInfo.Caption);
                blnIsValid = false;
            }
            return blnIsValid;
        }

        /// <summary>
        /// Turned off once the OTP is verified.
        /// </summary>
        public bool IsOTPButtonEnabled 
        { 
            get => _isOTPButtonEnabled;
            set => SetProperty(ref _isOTPButtonEnabled, value);
        }

        private bool _isOTPButtonEnabled = true;

        public ICommand Click_CancelCommand
        {
            get
            {
                if (_click_CancelCommand == null)
                    _click_CancelCommand = new RelayCommand(Cancel);

                return _click_CancelCommand;
            }
            set => SetProperty(ref _click_CancelCommand, value);
        }

        private ICommand _radioButtonUserCommand;
        private string _radioButtonUserContent;

        public ICommand RadioButtonUserCommand
        {
            get
            {
                if (_radioButtonUserCommand == null)
                    _radioButtonUserCommand = new RelayCommand(RadioButtonUserChecked);

                return _radioButtonUserCommand;
            }
            set => SetProperty(ref _radioButtonUserCommand, value);
        }
        /// <summary>
        /// Only the exact text "Single User" selects the local login. Any other text selects the
        /// web API login and turns useWebDatabase on, which RenewLicenseVersion reads. The backing
        /// fields are written directly, so IsSingleUser and IsMultiUser raise no change
        /// notification.
        /// </summary>
        private void RadioButtonUserChecked(object obj)
        {
            _radioButtonUserContent = obj.ToString();
            if (_radioButtonUserContent == "Single User")
            {
                CommonBusniess.useWebDatabase = false;
                _manageLogin = new UserLogin();
                _isSingleUser = true;
                _isMultiUser = false;
                 UserConfigManager.SetValue(this.KeyMultiUser, "false");

            }
            else
            {
                CommonBusniess.useWebDatabase = true;
                // The API login is built through dependency injection, with its constructor
                // arguments resolved from the service provider.
                _manageLogin = ActivatorUtilities.CreateInstance<BusinessLayer.API.ManageLoginAPI>(_serviceProvider);
                _isSingleUser = false;
                _isMultiUser = true;
                UserConfigManager.SetValue(this.KeyMultiUser, "true");

            }

        }

        private ICommand _radioButtonCommand;
        private string _radioButtonContent;

        public ICommand RadioButtonCommand
        {
            get
            {
                if (_radioButtonCommand == null)
                    _radioButtonCommand = new RelayCommand(RadioButtonChecked);

                return _radioButtonCommand;
            }
            set => SetProperty(ref _radioButtonCommand, value);
        }
        /// <summary>
        /// Stores the radio's command parameter text, which Renew later parses as a SoftwareType
        /// name.
        /// </summary>
        private void RadioButtonChecked(object obj)
        {

            _radioButtonContent = obj.ToString();
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Closes without setting DialogResult, so a ShowDialog caller receives false.
        /// </summary>
        private void Cancel(object parameter)
        {
            this.RenewWindow.Close();
        }
    }




}
