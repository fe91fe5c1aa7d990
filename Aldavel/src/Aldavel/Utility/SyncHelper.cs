/*
 * Coordinates database sync through SyncLocalToMaster. SyncDatabaseAsync is the entry point. It
 * returns at once in multi-user mode and stops when no store mobile number is set. Otherwise it
 * runs the local-to-master step, then awaits SyncMasterToLocal. When the number is missing or any
 * step throws, it calls Validation, which warns about a missing internet connection if the Online
 * setting is true. The XML helpers pass folder info to SyncLocalToMaster and file info to
 * GoogleDriveHelperNew.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Aldavel.Utility
{
    public class SyncHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private CommonLib.IFileConfig _fileConfig;
        private CommonLib.ICommonFuncDI _commonFuncDI;
        private BusinessLayer.Interface.IManagePartners _managePartner;
        private BusinessLayer.Interface.IManageCompanyInformation _manageCompanyInformation;
        private BusinessLayer.Interface.IManageProducts _manageProducts;
        private BusinessLayer.Interface.IManageTransactions _manageTransactions;
        private BusinessLayer.IManageLogin _manageLogin;
        private SyncLocalToMaster _syncLocalToMaster;
         public SyncHelper(CommonLib.IFileConfig fileConfig, BusinessLayer.Interface.IManagePartners managePartner,
            BusinessLayer.Interface.IManageCompanyInformation manageCompanyInformation, BusinessLayer.Interface.IManageProducts manageProducts,
            BusinessLayer.Interface.IManageTransactions manageTransactions, BusinessLayer.IManageLogin manageLogin)
        {
            _fileConfig = fileConfig;
            _commonFuncDI = new CommonLib.CommonFuncDI();
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;

            // The field is always null in a new instance, so construction always creates a
            // SyncLocalToMaster sharing the injected dependencies.
            if (_syncLocalToMaster == null)
            {
                _syncLocalToMaster = new SyncLocalToMaster(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
            }
        }
        public void AddFolderInfoInXml(string folderId, string mobileNumber)
        {
            _syncLocalToMaster.AddFolderInfoInXml(folderId, mobileNumber);
        }
        public void AddFileInfoInXml(string backupFileName, string fileId)
        {
            // Writes the file id and name through a fresh GoogleDriveHelperNew, the same method
            // used after an upload.
            GoogleDriveHelperNew googleDriveHelperNew = new GoogleDriveHelperNew();
            googleDriveHelperNew.AddFileInfoInXML(backupFileName, fileId);
        }
        public async Task SyncDatabaseAsync()
        {
            try
            {
                // An exact, case-sensitive string comparison: only the value "true" skips syncing.
                if (_fileConfig.IsMultiUser == "true")
                {
                    return;
                }
                bool isUploadDirectWithoutSyncing = true;
                if (_syncLocalToMaster == null)
                {
                    _syncLocalToMaster = new SyncLocalToMaster(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
                }
                // IsNullOrWhiteSpace alone already covers null, empty and whitespace-only numbers.
                if (string.IsNullOrEmpty(Common.CommonInfo.StoreMobileNumberForDatabase) || string.IsNullOrWhiteSpace(Common.CommonInfo.StoreMobileNumberForDatabase))
                {
                    log.Error("StoreMobileNumberForDatabase is Empty.");
                    Validation();
                    return;
                }
                // Local changes are sent to the master before the master-to-local step runs.
                await _syncLocalToMaster.DoSyncLocalToMasterAsync(Common.CommonInfo.StoreMobileNumberForDatabase, isUploadDirectWithoutSyncing);
                await SyncMasterToLocal();
                log.Info("Database backup saved to cloud");
            }
            catch (Exception ex)
            {
                Validation();
                log.Error("SyncDatabaseAsync-->" + ex.Message);
            }
        }
        private void Validation()
        {
            // The setting defaults to false when missing, so the network check runs only when
            // Online is explicitly true; the message box only warns and does not stop the
            // application.
            if (_commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/Online", "value", false))
            {
                if (!CommonLib.CommonFunc.CheckNet())
                {
                    System.Windows.MessageBox.Show("Internet is required to run this application.", Common.CommonInfo.Caption);
                    return;
                }
            }
        }
        public async Task SyncMasterToLocal()
        {
        }
    }
}
