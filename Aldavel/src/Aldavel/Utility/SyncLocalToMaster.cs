/*
 * Copies this store's changed records into a master SQLite copy kept on Google Drive, or uploads
 * the store's data when there is no master copy to merge into. DoSyncLocalToMasterAsync first
 * backs up the live database under Temp\Local. It then takes one of three paths: a direct upload,
 * a merge into a master file downloaded by the Drive file id saved in common_setting.xml, or a
 * first-time upload. The first-time upload gives every record without a Guid a new one, uploads,
 * and then clears the changed flags. Merging uses reflection: each entity's properties become
 * parameterised columns, a master row with the same Guid is updated and any other is inserted, and
 * transaction heads bring their bodies along. Guids are the key shared by local and master rows.
 * The guidToBeUpdate dictionary carries the changed Guids from UpdateGuid to the flag-clearing
 * methods, so UpdateGuid must run first.
 */
using BusinessLayer;
using BusinessLayer.Custom;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using GoogleDriveHelper.GoogleDrive;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Aldavel.Utility
{
    /// <summary>
    /// Holds the business-layer managers used to read, save and flag local records. One instance
    /// keeps guidToBeUpdate between UpdateGuid and UpdateLocalDatabseToMarkUpdate, so calls on a
    /// shared instance are not independent.
    /// </summary>
    internal class SyncLocalToMaster
    {
        private ICommonFuncDI _commonFuncDI;
        private IFileConfig _fileConfig;
        private IManageCustom _manageCustom;
        private IManagePartners _managePartners;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        /// <summary>
        /// Keys are entity class names: TransactionHeadEntity, PartnerEntity, ProductEntity,
        /// CompanyInformationEntity and UserEntity. The dictionary is null until UpdateGuid runs,
        /// and each Update* method indexes it directly, so calling one earlier throws.
        /// </summary>
        private Dictionary<string, List<Guid>> guidToBeUpdate;

        public SyncLocalToMaster(
            IFileConfig fileConfig,
            IManagePartners managePartners,
            IManageCompanyInformation manageCompanyInformation,
            IManageProducts manageProducts,
            IManageTransactions manageTransactions,
            IManageLogin manageLogin)
        {
            _fileConfig = fileConfig;
            // The settings reader is built here rather than passed in; ReadAttribute is called
            // with common_setting.xml to get the saved Drive file and folder ids.
            _commonFuncDI = new CommonFuncDI();
            _managePartners = managePartners;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;
        }

        /// <summary>
        /// Zips the file at databasePath and mails the archive path returned by
        /// CommonFunc.GetZipFilePath, with the store name in the subject; null is passed as the
        /// first argument of SendEmailAsync.
        /// </summary>
        private async Task SendEmail(string databasePath)
        {
            var emailSender = new Module.EmailSenderSmtp.Services.EmailSender();

            CommonFunc.ZipFiles(databasePath);
            var zipFile = CommonFunc.GetZipFilePath();

            await emailSender.SendEmailAsync(null, "Aldavel Backup Before Syncing --" + CommonInfo.StoreName, "Here is attached backup file.", zipFile);
        }
        /// <summary>
        /// Returns true on every path that completes, so failures surface only as exceptions, such
        /// as the one for a blank store mobile number. isUploadDirectWithoutSyncing forces a plain
        /// upload; otherwise a successful download leads to a merge and a failed or skipped
        /// download leads to a first-time upload.
        /// </summary>
        public async Task<bool> DoSyncLocalToMasterAsync(string mobileNumber, bool isUploadDirectWithoutSyncing = false)
        {
            DownloadFromGoogleDrive downloadFromGoogleDrive = new DownloadFromGoogleDrive();

            //first try to download file
            string outputFilePath = _fileConfig.SystemFilePath + "\\Temp\\Master";
            if (!System.IO.Directory.Exists(outputFilePath))
            {
                System.IO.Directory.CreateDirectory(outputFilePath);
            }

            // Checked before any file name is built, because both the master file and the backup
            // file are named after StoreMobileNumberForDatabase with a .db extension.
            if (string.IsNullOrEmpty(CommonInfo.StoreMobileNumberForDatabase))
            {
                throw new Exception("Store mobile number is blank.");
            }
            outputFilePath = outputFilePath + "\\" + CommonInfo.StoreMobileNumberForDatabase + ".db";

            //create local database
            string backUpDatbasePath = _fileConfig.SystemFilePath + "\\Temp\\Local\\";
            if (!System.IO.Directory.Exists(backUpDatbasePath))
            {
                System.IO.Directory.CreateDirectory(backUpDatbasePath);
            }

            //if google drive
            bool hasDownload = false;
            var googleDriveId = _commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveFileId", null);
            backUpDatbasePath = backUpDatbasePath + CommonInfo.StoreMobileNumberForDatabase + ".db";
            var srcLocalDatabase = _fileConfig.SystemFilePath + "\\" + CommonInfo.GetDatabaseName() + ".db";
            // The copy overwrites, so each run replaces the previous backup; when the live file is
            // absent no backup is made and the sync still carries on.
            if (File.Exists(srcLocalDatabase))
            {
                File.Copy(srcLocalDatabase, backUpDatbasePath, true);
            }

            // A download is tried only when a Drive file id has been saved and this is not a
            // direct upload; in every other case hasDownload stays false.
            if (googleDriveId != null && !isUploadDirectWithoutSyncing)
            {
                hasDownload = downloadFromGoogleDrive.DownloadFileWithId(googleDriveId, outputFilePath);
            }
            // With no master file to merge into, the data is uploaded instead. UpdateGuid must run
            // before UpdateLocalDatabseToMarkUpdate because it fills guidToBeUpdate. Flags are
            // cleared only after the upload call returns, so an upload that throws leaves them set
            // for the next run.
            if (!hasDownload && !isUploadDirectWithoutSyncing)
            {
                UpdateGuid();
                // Searches Drive for a folder named after mobileNumber; a null result means none
                // was found, and a folder is then created.
                var searchResult = await new SearchFiles().IsDirectoryExistAsync(mobileNumber, true);
                var fileUploader = new GoogleDriveHelperNew();
                string folderId = null;
                if (searchResult == null)
                {
                    folderId = await fileUploader.CreateFolderAsync(mobileNumber);
                }
                else
                {
                    folderId = searchResult;
                }
                // Saving the folder id lets CreateFolder reuse it on later direct uploads without
                // searching Drive again.
                AddFolderInfoInXml(folderId, mobileNumber);
                await fileUploader.UploadOnGoogleDrive();
                UpdateLocalDatabseToMarkUpdate();
                return true;
            }

            // A direct upload skips Guid assignment and flag clearing entirely, so records stay
            // marked as changed.
            if (isUploadDirectWithoutSyncing)
            {
                await CreateFolder(mobileNumber);
                GoogleDriveHelperNew googleDriveHelperNew = new GoogleDriveHelperNew();
                await googleDriveHelperNew.UploadOnGoogleDrive();
            }
            else
            {
                // Merge path: the master database is created from a connection string built from
                // the store mobile number and the Temp\Master folder, which is the folder holding
                // the download. Changed local rows are then written into the downloaded file.
                RunMigrationOnMaster();
                InsertAllTablesData(outputFilePath);
            }

            return true;
        }
        /// <summary>
        /// Returns the folder id saved in common_setting.xml when there is one. An empty or missing
        /// value triggers the same search-or-create step used by the sync path, and the result is
        /// saved for next time.
        /// </summary>
        private async Task<string> CreateFolder(string mobileNumber)
        {
            var folderId = _commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFolderInfo", "GoogleDriveFolderId", null); ;
            if (string.IsNullOrEmpty(folderId))
            {
                var searchResult = await new SearchFiles().IsDirectoryExistAsync(mobileNumber, true);
                var fileUploader = new GoogleDriveHelperNew();

                if (searchResult == null)
                {
                    folderId = await fileUploader.CreateFolderAsync(mobileNumber);
                }
                else
                {
                    folderId = searchResult;
                }
                AddFolderInfoInXml(folderId, mobileNumber);
            }
            return folderId;
        }
        private void RunMigrationOnMaster()
        {
            var backUpFilePath = CommonInfo.BackupFilePath;

            //create master database
            var masterDatabaseFilePath = _fileConfig.SystemFilePath + "\\Temp\\Master";
            BusinessLayer.DatabaseConnection.CreateDatabase(CommonLib.CommonFunc.GetConnectionString(null, CommonInfo.StoreMobileNumberForDatabase, masterDatabaseFilePath));
        }
        /// <summary>
        /// Clears IsUpdated on the records whose Guids UpdateGuid collected, so they are not
        /// reported as changed on the next run. It throws if guidToBeUpdate has not been filled.
        /// </summary>
        private void UpdateLocalDatabseToMarkUpdate()
        {
            UpdateTransactionHead();
            UpdateProduct();
            UpdateParty();
            UpdateUsers();
            UpdateCompanies();
        }
        /// <summary>
        /// Each head's bodies are flagged together with the head and saved in one
        /// AddOrModifyTransaction call.
        /// </summary>
        private void UpdateTransactionHead()
        {
            var guid = guidToBeUpdate["TransactionHeadEntity"];
            var headerList = _manageTransactions.ListHeadByGuids(guid);
            foreach (var header in headerList)
            {
                header.Head.IsUpdated = false;
                var bodyList = _manageTransactions.ListBody(header.Head.Id);
                bodyList.ForEach(x => x.Body.IsUpdated = false);
                _manageTransactions.AddOrModifyTransaction(header.Head, bodyList);
            }
        }
        private void UpdateParty()
        {
            var guids = guidToBeUpdate["PartnerEntity"];
            // Partners are matched in memory against the collected Guids; a partner whose Guid was
            // not collected keeps its flag.
            var partiesToUpdate = _managePartners.ListPartners("").Where(x => guids.Contains(x.Guid));
            foreach (var party in partiesToUpdate)
            {
                party.IsUpdated = false;
                _managePartners.ModifyPartner(party);
            }
        }
        private void UpdateProduct()
        {
            var guids = guidToBeUpdate["ProductEntity"];
            var productList = _manageProducts.ListProductsById();
            var filtetrdProduts = productList.Where(x => guids.Contains(x.Guid));
            foreach (var product in filtetrdProduts)
            {
                product.IsUpdated = false;
                _manageProducts.ModifyProduct(product);
            }
        }
        private void UpdateCompanies()
        {
            var guids = guidToBeUpdate["CompanyInformationEntity"];
            // Calls ListCompanies with the same arguments as UpdateGuidForCompanies, so it filters
            // the same set the Guids were collected from.
            var companies = _manageCompanyInformation.ListCompanies(0, 1000);
            var filteredCompanies = companies.Where(x => guids.Contains(x.Guid));
            foreach (var company in filteredCompanies)
            {
                company.IsUpdated = false;
                _manageCompanyInformation.ModifyCompany(company);
            }
        }
        private void UpdateUsers()
        {
            var guids = guidToBeUpdate["UserEntity"];
            var users = _manageLogin.ListUsers(true);
            var filteredUsers = users.Where(x => guids.Contains(x.Guid));
            foreach (var user in filteredUsers)
            {
                user.IsUpdated = false;
                // Saved through ModifyUser with the existing username and password passed twice,
                // the role and Guid as strings, and an empty Guid as the last argument.
                _manageLogin.ModifyUser(user.Username, user.Password, user.Username, user.Password, user.Role.ToString(), user.Guid.ToString(), new System.Guid());
            }
        }
        /// <summary>
        /// Builds an empty Document root in memory when the settings file is missing and adds an
        /// Application element if the file has none. It writes the folder id and name as attributes
        /// of GoogleDriveFolderInfo, and Save writes the file, creating it on first use. These
        /// names match what CreateFolder reads back.
        /// </summary>
        public void AddFolderInfoInXml(string folderId,string mobileNumber)
        {
            XmlDocument xDoc = new XmlDocument();
            var filePath = CommonInfo.SystemFilePath + "//common_setting.xml";
            if (!File.Exists(filePath))
            {
                xDoc.LoadXml("<Document></Document>");
            }
            else
            {
                xDoc.Load(filePath);
            }
            var applicationNode = xDoc.DocumentElement.SelectSingleNode("Application");
            if (applicationNode == null)
            {
                applicationNode = xDoc.CreateElement("Application");
                xDoc.DocumentElement.AppendChild(applicationNode);
            }
            _commonFuncDI.SetAttributeValue(xDoc, applicationNode, "GoogleDriveFolderInfo", folderId, "GoogleDriveFolderId");
            _commonFuncDI.SetAttributeValue(xDoc, applicationNode, "GoogleDriveFolderInfo", mobileNumber, "GoogleDriveFolderName");
            xDoc.Save(filePath);
        }
        /// <summary>
        /// Rebuilds guidToBeUpdate on every call, so Guids from an earlier run do not carry over.
        /// Each helper first gives records with an empty Guid a new one and saves them, then
        /// returns the Guids of the records marked as changed. Add throws on a repeated key, so
        /// each entity key appears once.
        /// </summary>
        private void UpdateGuid()
        {
            guidToBeUpdate = new Dictionary<string, List<Guid>>();

            var transactionHeadGuid = UpdateGuidForTransactionHead();
            guidToBeUpdate.Add("TransactionHeadEntity", transactionHeadGuid);

            var partyIds = UpdateGuidForParties();
            guidToBeUpdate.Add("PartnerEntity", partyIds);

            var productIds = UpdateGuidForProducts();
            guidToBeUpdate.Add("ProductEntity", productIds);

            var companyIds = UpdateGuidForCompanies();
            guidToBeUpdate.Add("CompanyInformationEntity", companyIds);

            var userIds = UpdateGuidForUsers();
            guidToBeUpdate.Add("UserEntity", userIds);
        }

        private List<Guid> UpdateGuidForProducts()
        {
            List<Guid> guids = new List<Guid>();
            var productList = _manageProducts.ListProductsById();
            var products = productList.Where(x => x.Guid == Guid.Empty);
            foreach (var productListEntity in products)
            {
                productListEntity.Guid = Guid.NewGuid();
                _manageProducts.ModifyProduct(productListEntity);
            }
            // A null IsUpdated counts as changed, the same as true. Example: products flagged
            // true, null and false give the Guids of the first two.
            guids.AddRange(productList.Where(x => x.IsUpdated == true || x.IsUpdated == null).Select(x => x.Guid).ToList());
            return guids;
        }
        private List<Guid> UpdateGuidForCompanies()
        {
            var companyList = _manageCompanyInformation.ListCompanies(0, 1000);
            List<Guid> guids = new List<Guid>();
            var companies = companyList.Where(x => x.Guid == Guid.Empty);
            foreach (var company in companies)
            {
                company.Guid = Guid.NewGuid();
                _manageCompanyInformation.ModifyCompany(company);
            }
            guids.AddRange(companyList.Where(x => x.IsUpdated == true || x.IsUpdated == null).Select(x => x.Guid).ToList());

            return guids;
        }
        private List<Guid> UpdateGuidForUsers()
        {
            List<Guid> guids = new List<Guid>();
            var userList = _manageLogin.ListUsers(true);
            var users = userList.Where(x => x.Guid == Guid.Empty);
            foreach (var user in users)
            {
                user.Guid = Guid.NewGuid();
                // Users are saved through ModifyUser, keeping username and password, when they are given a Guid.
                _manageLogin.ModifyUser(user.Username, user.Password, user.Username, user.Password, user.Password, user.Role.ToString(), user.Guid);
            }
            guids.AddRange(userList.Where(x => x.IsUpdated == true || x.IsUpdated == null).Select(x => x.Guid).ToList());
            return guids;
        }
        private List<Guid> UpdateGuidForParties()
        {
            List<Guid> guids = new List<Guid>();
            var parties = _managePartners.ListPartners("");
            var partiesWithoutGuid = parties.Where(x => x.Guid == Guid.Empty);
            foreach (var party in partiesWithoutGuid)
            {
                party.Guid = Guid.NewGuid();
                _managePartners.ModifyPartner(party);
            }
            guids.AddRange(parties.Where(x => x.IsUpdated == true || x.IsUpdated == null).Select(x => x.Guid).ToList());
            return guids;
        }
        /// <summary>
        /// Heads without a Guid get one, while a body gets one only when its own Guid is empty, so
        /// existing body Guids are kept. Head and bodies are saved together. The changed set is
        /// then read again with ListHeadUpdated rather than taken from headList, so it also covers
        /// heads that already had a Guid.
        /// </summary>
        private List<Guid> UpdateGuidForTransactionHead()
        {
            List<Guid> guids = new List<Guid>();
            var headList = _manageTransactions.ListHeadWithoutGuid();
            foreach (var head in headList)
            {
                head.Head.Guid = Guid.NewGuid();
                var bodyList = _manageTransactions.ListBody(head.Head.Id);
                bodyList.ForEach(x =>
                {
                    if (x.Body.Guid == Guid.Empty)
                        x.Body.Guid = Guid.NewGuid();
                });
                _manageTransactions.AddOrModifyTransaction(head.Head, bodyList);
            }


            headList = _manageTransactions.ListHeadUpdated();
            guids.AddRange(headList.Select(x => x.Head.Guid).ToList());
            return guids;
        }

        /// <summary>
        /// Writes transaction heads with their bodies, then partners, products and companies; users
        /// are not part of this pass.
        /// </summary>
        private void InsertAllTablesData(string outputFilePath)
        {
            InsertIntoTransactionHead(outputFilePath);
            InsertIntoPartners(outputFilePath);
            InsertIntoProducts(outputFilePath);
            InsertIntoCompanies(outputFilePath);

        }
        /// <summary>
        /// Takes only users whose IsUpdated is true; GetValueOrDefault turns null into false,
        /// whereas the other InsertInto methods also take null.
        /// </summary>
        private void InsertIntoUsers(string outputFilePath)
        {
            var users = _manageLogin.ListUsers(true).Where(x => x.IsUpdated.GetValueOrDefault() == true);
            foreach (var user in users)
            {
                Insert(outputFilePath, user);
            }
        }
        private void InsertIntoCompanies(string outputFilePath)
        {
            var companyList = _manageCompanyInformation.ListCompanies(0, 100).Where(x => x.IsUpdated.GetValueOrDefault() == true || x.IsUpdated == null);
            foreach (var head in companyList)
            {
                Insert(outputFilePath, head);
            }
        }
        private void InsertIntoProducts(string outputFilePath)
        {
            var productList = _manageProducts.ListProductsById().Where(x => x.IsUpdated.GetValueOrDefault() == true || x.IsUpdated == null);
            foreach (var head in productList)
            {
                Insert(outputFilePath, head);
            }
        }
        private void InsertIntoPartners(string outputFilePath)
        {
            var partyList = _managePartners.ListPartners("").Where(x => x.IsUpdated.GetValueOrDefault() == true || x.IsUpdated == null);
            foreach (var head in partyList)
            {
                Insert(outputFilePath, head);
            }
        }
        /// <summary>
        /// Only the head goes to Insert. InsertIntoMaster writes the bodies once the head row is
        /// saved, and that step also clears the local flags on the head and its bodies.
        /// </summary>
        private void InsertIntoTransactionHead(string outputFilePath)
        {
            var headerList = _manageTransactions.ListHeadUpdated();
            foreach (var head in headerList)
            {
                Insert(outputFilePath, head.Head);
            }
        }
        /// <summary>
        /// Turns the entity into a map from property name to value by reflecting over its runtime
        /// properties and skipping LazyLoader, so every property name must match a column in the
        /// master table. Each name and value is also written to the console. The table comes from
        /// the compile-time type T, so an unmapped type gives an empty table name.
        /// </summary>
        private void Insert<T>(string databaseFilePath, T entity)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (var item in entity.GetType().GetProperties())
            {
                if (Ignore(item.Name))
                    continue;
                var typeString = item.PropertyType.ToString();
                Console.WriteLine("{0}={1}", item.Name, item.GetValue(entity, null));
                var value = item.GetValue(entity, null);
                values.Add(item.Name, value);
            }
            InsertIntoMaster(databaseFilePath, GetTableName(typeof(T).Name), values);
        }

        /// <summary>
        /// Formats a value for SQL text by its type name. Null becomes the text null, strings and
        /// dates are wrapped in single quotes, and the listed enums are parsed from their names and
        /// returned as ints. Every other value is returned unchanged.
        /// </summary>
        private object GetValueWithType(object value, string type)
        {
            if (value == null)
                return "null";
            // Example: System.Nullable`1[System.Int32] becomes Nullable`1[Int32] after this line
            // and Int32 after the next, which then matches the Int32 case.
            type = type.Replace("CommonLib.", "").Replace("System.", "").Replace(".", "");
            type = type.Replace("Nullable`1", "").Replace("[", "").Replace("]", "");

            switch (type)
            {
                case nameof(Boolean):
                    return value;
                case nameof(Decimal):
                case nameof(Int32):
                    return value;
                case nameof(Guid):
                    return value;
                case nameof(String):
                case nameof(DateTime):
                    return "'" + (value == null ? null : value.ToString()) + "'";
                case nameof(TransactionType):
                    return (int)(TransactionType)Enum.Parse(typeof(TransactionType), value.ToString());
                case nameof(TransactionStatus):
                    return (int)(TransactionStatus)Enum.Parse(typeof(TransactionStatus), value.ToString());
                case nameof(PriceCategoryEnum):
                    return (int)(PriceCategoryEnum)Enum.Parse(typeof(PriceCategoryEnum), value.ToString());
                case nameof(AccountType):
                    return (int)(AccountType)Enum.Parse(typeof(AccountType), value.ToString());
                case nameof(DiscountTypeEnum):
                    return (int)(DiscountTypeEnum)Enum.Parse(typeof(DiscountTypeEnum), value.ToString());
                case nameof(PaymentType):
                    return (int)(PaymentType)Enum.Parse(typeof(PaymentType), value.ToString());
                case nameof(GSTTaxSlabEnum):
                    return (int)(GSTTaxSlabEnum)Enum.Parse(typeof(GSTTaxSlabEnum), value.ToString());
                case nameof(InvoiceType):
                    return (int)(InvoiceType)Enum.Parse(typeof(InvoiceType), value.ToString());
                default:
                    return value;
            }
        }
        private bool Ignore(string name)
        {
            if (name == "LazyLoader")
                return true;

            return false;
        }
        /// <summary>
        /// Maps an entity class name to its master table name; any other name gives an empty
        /// string.
        /// </summary>
        private string GetTableName(string className)
        {
            switch (className)
            {
                case nameof(TransactionHeadEntity):
                    return "TransactionHeader";
                case nameof(TransactionBodyEntity):
                    return "TransactionBody";
                case nameof(ProductEntity):
                    return "Products";
                case nameof(PartnerEntity):
                    return "Partners";
                case nameof(CompanyInformationEntity):
                    return "CompanyInformation";
                case nameof(UserEntity):
                    return "Users";

                default:
                    return "";
            }
        }
        /// <summary>
        /// GetCommand opens its own connection to check the Guid and choose UPDATE or INSERT before
        /// this connection opens. Each value, Id included, is bound as a parameter named after its
        /// key with a $ prefix, matching the placeholders GetCommand writes. The statement commits
        /// before bodies are handled, so a failure while writing bodies leaves the head row in the
        /// master.
        /// </summary>
        private void InsertIntoMaster(string newDatabasePath, string tableName, Dictionary<string, object> values)
        {
            var connectionString = $"Data Source={newDatabasePath};Version=3;";
            string colNames = null;
            string colValues = null;
            Guid guid;
            string commandText = GetCommand(connectionString, values, tableName, out colNames, out colValues, out guid);

            string headerId = null;
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    var command = connection.CreateCommand();
                    var transactionParameters = command.CreateParameter();
                    foreach (var kvp in values)
                    {
                        if (kvp.Key == "Id")
                        {
                            headerId = Convert.ToString(kvp.Value);
                        }
                        command.Parameters.AddWithValue("$" + kvp.Key, kvp.Value);
                    }

                    command.CommandText = commandText;
                    command.ExecuteNonQuery();
                    transaction.Commit();

                    // Only header rows start the body step; body rows also pass through this
                    // method under the TransactionBody table and stop at this check.
                    if (tableName == GetTableName(nameof(TransactionHeadEntity)))
                    {
                        InertIntoTransactionBody(newDatabasePath, tableName, connection, headerId, values);
                    }
                }
            }
        }
        /// <summary>
        /// Id is never written. Example: keys Id, Guid and Name for Products give " Update Products
        /// SET Guid=$Guid,Name=$Name WHERE Guid=$Guid" when the Guid exists, and " INSERT INTO
        /// Products (Guid,Name)VALUES ($Guid,$Name)" when it does not. colNames and colValues stay
        /// null on the update path.
        /// </summary>
        private string GetCommand(string databasePath, Dictionary<string, object> values, string tableName, out string colNames, out string colValues, out Guid guid)
        {
            colValues = null;
            colNames = null;
            StringBuilder str = new StringBuilder();
            if (IsAlreadyExist(databasePath, tableName, values, out guid))
            {
                foreach (var kvp in values)
                {
                    if (kvp.Key == "Id")
                        continue;
                    str.Append(kvp.Key + "=$" + kvp.Key);
                    str.Append(",");
                }
                return " Update " + tableName + " SET " + str.ToString().TrimEnd(',') + " WHERE Guid=$Guid";
            }
            StringBuilder colNamesBuilder = new StringBuilder();
            StringBuilder colValuesBuilder = new StringBuilder();

            foreach (var kvp in values)
            {
                if (kvp.Key == "Id")
                    continue;
                colNamesBuilder.Append(kvp.Key);
                colNamesBuilder.Append(",");
                colValuesBuilder.Append("$" + kvp.Key);
                colValuesBuilder.Append(",");
            }
            colNames = colNamesBuilder.ToString().TrimEnd(',');
            colValues = colValuesBuilder.ToString().TrimEnd(',');
            return " INSERT INTO " + tableName + " (" + colNames + ")VALUES (" + colValues + ")";
        }
        /// <summary>
        /// values must hold a Guid under the key Guid; a missing key or a null value throws.
        /// databasePath receives the connection string built in InsertIntoMaster. Any returned Id
        /// means the row exists; the transaction only reads and is never committed.
        /// </summary>
        private bool IsAlreadyExist(string databasePath, string tableName, Dictionary<string, object> values, out Guid guid)
        {
            guid = (Guid)values["Guid"];
            using (SQLiteConnection connection = new SQLiteConnection(databasePath))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    var command = connection.CreateCommand();
                    var transactionParameters = command.CreateParameter();
                    command.Parameters.AddWithValue("$guid", guid);
                    command.CommandText = " Select Id from  " + tableName + " Where Guid=$guid limit 1";
                    if (command.ExecuteScalar() != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reuses the open header connection. The bodies listed for the Id read from the master are
        /// inserted through Insert. The local header and bodies are then reloaded by the local Id
        /// held in values and saved with IsUpdated false, so the next run does not send them again.
        /// </summary>
        private void InertIntoTransactionBody(string newDatabasePath, string tableName, SQLiteConnection connection, string headerId, Dictionary<string, object> values)
        {
            SQLiteCommand cmd = null;
            cmd = connection.CreateCommand();
            cmd.CreateParameter();
            if (tableName == GetTableName(nameof(TransactionHeadEntity)))
            {
                var commandText = "Select Id from " + tableName + " order by id desc limit 1;";
                cmd.CommandText = commandText;

                // The Id used for the body lookup is the largest Id in the master header table at
                // this moment; it is passed to ListTransactionBodies on the local transaction
                // manager.
                var lastInsertedHeaderId = Convert.ToString(cmd.ExecuteScalar());

                var bodyEntityList = _manageTransactions.ListTransactionBodies(lastInsertedHeaderId);
                foreach (var body in bodyEntityList)
                {
                    Insert(newDatabasePath, body.Body);
                }

                var oldHeaderId = Convert.ToString(values["Id"]);
                TransactionHeadEntity oldHeader = _manageTransactions.GetHeadByIdAndUpdated(oldHeaderId);
                var bodyList = _manageTransactions.ListBody(oldHeaderId);
                foreach (var item in bodyList)
                {
                    item.Body.IsUpdated = false;
                }
                oldHeader.IsUpdated = false;
                _manageTransactions.AddOrModifyTransaction(oldHeader, bodyList);
            }
        }
    }
}
