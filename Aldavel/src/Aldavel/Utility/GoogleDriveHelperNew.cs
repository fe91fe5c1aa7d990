/*
 * Builds a backup of the local database and settings and uploads it to Google Drive.
 * UploadOnGoogleDrive drives the flow. It stages the .db file, the store setting file and
 * common_setting.xml under SystemFilePath\Backup\Sync, then passes that folder to
 * CommonFunc.ZipDirectory. It copies the result into BackupFilePath\Backup and reads the stored
 * Drive folder and file ids from common_setting.xml. It then uploads and records any new file id
 * back into the same XML. The static InitGoogleDrive.folderId is shared state: UploadOnGoogleDrive
 * sets it, and CreateFolderAsync reads it as the parent folder.
 */
using CommonLib;
using GoogleDriveHelper.GoogleDrive;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using File = System.IO.File;
using FileMode = System.IO.FileMode;

namespace Aldavel.Utility
{
    class GoogleDriveHelperNew
    {
        private IFileConfig _fileConfig;
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Builds its own FileConfig and CommonFuncDI rather than receiving them, so every instance
        /// uses the default implementations.
        /// </summary>
        public GoogleDriveHelperNew()
        {
            _fileConfig = new FileConfig();
            _commonFuncDI = new CommonFuncDI();
        }
        /// <summary>
        /// The new folder is created under InitGoogleDrive.folderId, so its parent is whatever
        /// value was last assigned there, for example by UploadOnGoogleDrive.
        /// </summary>
        public async Task<string> CreateFolderAsync(string mobieNumber)
        {
            UploadOnGoogleDrive UploadOnGoogleDrive = new UploadOnGoogleDrive();
            return await UploadOnGoogleDrive.CreateFolderAsync(InitGoogleDrive.folderId, mobieNumber);
        }
        public async Task UploadOnGoogleDrive()
        {
            UploadOnGoogleDrive UploadOnGoogleDrive = new UploadOnGoogleDrive();
            // Joins the configured system path and database name, e.g. a path of C:\Data and a
            // name of Shop give C:\Data\Shop.db.
            string dbFilePath = _fileConfig.SystemFilePath + "\\" + Common.CommonInfo.GetDatabaseName() + ".db";
            // GetBackupFilePath must run first: it wipes and rebuilds the staging folder and
            // returns the file that CopyToLocalSystem then copies.
            string backupFilePath = GetBackupFilePath(dbFilePath);
            CopyToLocalSystem(backupFilePath);

            string folderId = _commonFuncDI.ReadAttribute<String>("common_setting.xml", "//Application//GoogleDriveFolderInfo", "GoogleDriveFolderId");
 
            // Reads the file id saved by AddFileInfoInXML on an earlier run, from the same
            // GoogleDriveFileInfo element and attribute it writes.
            string fileId = _commonFuncDI.ReadAttribute<String>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveFileId");

            // Assigned to the shared static before uploading, so the upload and any later
            // CreateFolderAsync call see the folder id from settings.
            InitGoogleDrive.folderId = folderId;
            string uploadFileId = await  UploadOnGoogleDrive.UploadFilesToDriveAsync(backupFilePath, fileId, Common.CommonInfo.StoreMobileNumberForDatabase);
            // The settings file is rewritten only when the upload returns a non-empty id that
            // differs from the stored one.
            if (!string.IsNullOrEmpty(uploadFileId) && uploadFileId != fileId)
            {
                AddFileInfoInXML(Path.GetFileName(backupFilePath), uploadFileId);
            }
        }
        public void AddFileInfoInXML(string fileName,string uploadFileId)
        {
            XmlDocument doc = new XmlDocument();
            string xmlFilePath = Common.CommonInfo.SystemFilePath + "//common_setting.xml";

            // With no settings file yet, it starts from an empty Document root, so the Save below
            // creates the file.
            if (!File.Exists(xmlFilePath))
            {
                //create dummy xml
                doc.LoadXml("<Document></Document>");
            }
            else
            {
                doc.Load(xmlFilePath);
            }

            XmlNode xAppNode;
            // The XPath //Application matches the first Application element anywhere in the
            // document; a new one is added under the root only when none exists.
            xAppNode = doc.DocumentElement.SelectSingleNode("//Application");
            if (xAppNode == null)
            {
                xAppNode = doc.CreateElement("Application");
                doc.DocumentElement.AppendChild(xAppNode);
            }

            // Both the file id and the file name go on the GoogleDriveFileInfo element, matching
            // the path read back in UploadOnGoogleDrive.
            _commonFuncDI.SetAttributeValue(doc, xAppNode, "GoogleDriveFileInfo", uploadFileId, "GoogleDriveFileId");
            _commonFuncDI.SetAttributeValue(doc, xAppNode, "GoogleDriveFileInfo", fileName, "GoogleDriveFileName");
            doc.Save(xmlFilePath);
        }
        private void CopyToLocalSystem(string backupFilePath)
        {
            // A second copy is kept under BackupFilePath\Backup; a file of the same name is
            // overwritten, and other files there are left alone.
            var customFolder = Path.Combine(_fileConfig.BackupFilePath, "Backup");
            if (!Directory.Exists(customFolder))
            {
                Directory.CreateDirectory(customFolder);
            }
            customFolder = Path.Combine(customFolder, Path.GetFileName(backupFilePath));
            File.Copy(backupFilePath, customFolder, true);
        }
        public string GetBackupFilePath(string filePath)
        {
            // Each call deletes SystemFilePath\Backup recursively when it exists, so staged files
            // and archives from earlier runs are removed before restaging.
            string storeFile = _fileConfig.SystemFilePath + "\\Backup";
            if (!Directory.Exists(storeFile))
            {
                Directory.CreateDirectory(storeFile);
            }
            else
            {
                Directory.Delete(storeFile, true);
                Directory.CreateDirectory(storeFile);
            }
            storeFile = Path.Combine(storeFile, "Sync");
            if (!Directory.Exists(storeFile))
            {
                Directory.CreateDirectory(storeFile);
            }
            string dbFilePath = storeFile + "\\" + Path.GetFileName(filePath);
            // The database and the store setting file are copied only if they exist, but
            // common_setting.xml is copied without a check, so File.Copy throws
            // FileNotFoundException when it is absent.
            if (File.Exists(filePath))
            {
                File.Copy(filePath, dbFilePath, true);
            }
            string settingFileName = Path.Combine(Common.CommonInfo.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
            string storeSettingFileName = Path.Combine(storeFile, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
            if (File.Exists(settingFileName))
            {
                File.Copy(settingFileName, storeSettingFileName, true);
            }
            string settingFile = Path.Combine(Common.CommonInfo.SystemFilePath, "common_setting.xml");
            string storesettingFile = Path.Combine(storeFile, "common_setting.xml");
            File.Copy(settingFile, storesettingFile, true);

            // Returns whatever ZipDirectory gives for the Sync folder and the store mobile number;
            // callers use it as the path of the file to copy and upload.
            return CommonFunc.ZipDirectory(storeFile, Common.CommonInfo.StoreMobileNumberForDatabase);
        }
    }
}
