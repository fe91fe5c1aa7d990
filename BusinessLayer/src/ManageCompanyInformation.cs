/*
 * Reads and maintains company records through CompanyInformationProvider and loads one company
 * into the static CommonInfo values. SetCommonInfoValues looks the company up by id and records
 * whether it was found in IsCompanyExist. It then copies the company's contact, tax, bank and
 * branding fields into CommonInfo and syncs the GST return frequency setting. It also reads two
 * attributes from common_setting.xml and derives the first transaction date from the transaction
 * heads. The other methods list, search, fetch, add, modify and remove company entities, and
 * NewCompany stamps audit fields before adding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataLayer;
using EntityLayer;
using BusinessLayer.Interface;
using CommonLib;
using Aldavel.Model;
using Common;

namespace BusinessLayer {
    public class ManageCompanyInformation : IManageCompanyInformation {
        private IManageTransactions _manageTransactions;

        public ManageCompanyInformation(IManageTransactions manageTransactions) {
            _manageTransactions = manageTransactions;
        }
        /// <summary>
        /// Callers read this after SetCommonInfoValues to learn whether the id matched a company.
        /// It keeps its last value until the next call.
        /// </summary>
        public bool IsCompanyExist { get; set; }

        public void SetCommonInfoValues(string selectedCompanyId) {
            CommonFuncDI commonLib = new CommonFuncDI();
            var companyInfo = GetCompanyById(selectedCompanyId);
            // With no match the method returns before touching CommonInfo, so any values from a
            // previously loaded company stay in place.
            if (companyInfo== null)
            {
                IsCompanyExist = false;
                return;
            }

            if (companyInfo!=null)
            {
                IsCompanyExist = true;
                Common.CommonInfo.StoreAddress = companyInfo.Address;
                Common.CommonInfo.StoreEmail = companyInfo.EmailAddress;
                Common.CommonInfo.StoreMobileNumber = companyInfo.Mobile;
                Common.CommonInfo.StoreType = CommonLib.CommonFunc.GetEnumDescription(companyInfo.CompanyType);
                Common.CommonInfo.CurrencyType = companyInfo.Currency;
                Common.CommonInfo.StoreName = companyInfo.Name;
                Common.CommonInfo.StoreWebsite = companyInfo.CompanyWebstie;
                Common.CommonInfo.GstNumber = companyInfo.GSTNumber;
                Common.CommonInfo.GstUserName = companyInfo.GSTUserName;
                Common.CommonInfo.GSPUserNameForEWayBill = companyInfo.GSPUserName;
                Common.CommonInfo.GSPPasswordForEWayBill = companyInfo.GSPPassword;
                Common.CommonInfo.StoreStateCode = companyInfo.StateCode;
                Common.CommonInfo.GSTReturnFrequency = companyInfo.ReturnFrequency.ToString();
                Common.CommonInfo.StorePincode = companyInfo.Pincode;
                Common.CommonInfo.BankName = companyInfo.BankName;
                Common.CommonInfo.BankAccountNumber = companyInfo.BankAccountNumber;
                Common.CommonInfo.BankIFSCCode = companyInfo.BankIFSCCode;
                Common.CommonInfo.BankBranch = companyInfo.BankBranch;
                Common.CommonInfo.AccountHolderName = companyInfo.AccountHolderName;
                Common.CommonInfo.StoreLicenseNumber = companyInfo.LicenseNumber;
                Common.CommonInfo.StoreCity = companyInfo.City;

                // The stored setting is written only when it differs from the company's
                // ReturnFrequency text, so an unchanged frequency causes no write.
                if (Convert.ToString(CommonLib.CommonFunc.ReadSetting("GSTReturnFrequency")) != companyInfo.ReturnFrequency.ToString())
                    CommonLib.CommonFunc.SetSetting("GSTReturnFrequency", companyInfo.ReturnFrequency.ToString());
                Common.CommonInfo.GSTReturnFrequency = companyInfo.ReturnFrequency.ToString();
                ICommonFuncDI commonFuncDI = new CommonFuncDI();
                Common.CommonInfo.IsSeparateCustomersForEveryCompany = commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/IsEveryCompanyHasSeparateCustomers", "value", true);


                Common.CommonInfo.ScreenType = commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application/SCREEN_TYPE", "value", ScreenTypes.Common.ToString());
                Common.CommonInfo.StoreLogo = companyInfo.Logo1;
                Common.CommonInfo.StampLogo = companyInfo.StampLogo;
                Common.CommonInfo.TermsAndConditions = companyInfo.TermsAndConditions;
                // The selected company id stored here comes from CommonFuncDI, not from the
                // selectedCompanyId argument.
                Common.CommonInfo.SelectedCompanyId = commonFuncDI.GetSelectedCompanyId().ToString();
                Common.CommonInfo.StoreUPIId = companyInfo.UPIId;
                Common.CommonInfo.StoreGoogleReviewUrl = companyInfo.GoogleReviewUrl;
                Common.CommonInfo.StoreMenuUrl = companyInfo.MenuUrl;
                Common.CommonInfo.StorePanCard = companyInfo.PanCardNumber;
                Common.CommonInfo.ClientId = commonLib.GetClientId();

                var head = _manageTransactions.ListHeadByDate();
                // default(DateTime) stands for "no date" throughout this block, and it stays the
                // value when there are no heads.
                DateTime minDate = new DateTime();
                if (head.Count > 0)
                    minDate = head.Where(x => x.Head.Date != new DateTime()).Select(x => x.Head.Date).DefaultIfEmpty().Min();

                DateTime minInvoiceDate = new DateTime();
                if (head.Count > 0)
                    minInvoiceDate = head.Where(x => x.Head.InvoiceDate != new DateTime()).Select(x => x.Head.InvoiceDate).DefaultIfEmpty().Min();

                // This picks the earlier of the two minimums and ignores either one that is
                // default. For example, minDate = X with minInvoiceDate default gives X, X earlier
                // than Y gives X, and both default gives default.
                Common.CommonInfo.FirstTransactionDate = minDate == new DateTime() ? minInvoiceDate : minInvoiceDate == new DateTime() ? minDate : minDate < minInvoiceDate ? minDate : minInvoiceDate;
            }

        }

        /// <summary>
        /// A null searchText becomes empty so that Contains is never passed null. Only the company
        /// name is filtered.
        /// </summary>
        public List<CompanyInformationEntity> ListCompanies(int startingIndex, int numberOfRecords, string searchText = "") {
            if (searchText == null)
                searchText = "";
            return CompanyInformationProvider.List(p => true
                    && p.Name.Contains(searchText)
                    );
        }
        /// <summary>
        /// Each company becomes a name/id pair, with Name as DisplayName and Id as Value, in the
        /// order the provider returns them.
        /// </summary>
        public List<CustomList<string, string>> ListCompaniesCustomList() {
            List<CustomList<string, string>> companies = new List<CustomList<string, string>>();

            foreach (var company in CompanyInformationProvider.List(p => true)) {
                companies.Add(new CustomList<string, string>() { DisplayName = company.Name, Value = company.Id });
            }
            return companies;

        }
        /// <summary>
        /// Returns null when no company has that id. If several match, the provider's first result
        /// is used.
        /// </summary>
        public CompanyInformationEntity GetCompanyById(string companyId) {
            return CompanyInformationProvider.List(p => p.Id == companyId).FirstOrDefault();

        }
        /// <summary>
        /// Matches the name exactly and returns null when there is no such company.
        /// </summary>
        public CompanyInformationEntity GetCompany(string companyName) {
            return CompanyInformationProvider.List(p => p.Name == companyName).FirstOrDefault();
        }
        /// <summary>
        /// Both the search text and the fields are lower-cased, so the match ignores case. A
        /// company is included if its name, email or address contains the text.
        /// </summary>
        public List<CompanyInformationEntity> ListCompanies(int startingIndex, string searchText) {
            if (searchText == null)
                searchText = "";
            searchText = searchText.ToLower();
            return CompanyInformationProvider.List(p => p.Name.ToLower().Contains(searchText) ||
                                                p.EmailAddress.ToLower().Contains(searchText) ||
                                                p.Address.ToLower().Contains(searchText)
                                                 );
        }

        /// <summary>
        /// Audit fields, and a new Guid for an unsaved id, are set before the provider adds the
        /// entity.
        /// </summary>
        public bool NewCompany(CompanyInformationEntity partner) {
            UpdateCommonProperties(partner);

            return CompanyInformationProvider.Add(partner);
        }
        /// <summary>
        /// The user is stamped as LoggedInUserId, or as MachineName when no user is logged in. An
        /// Id of "0" or an empty Id marks a new record, which gets a fresh Guid.
        /// </summary>
        private void UpdateCommonProperties(CompanyInformationEntity company) {
            company.IsUpdated = true;
            company.LastUpdatedTime = System.DateTime.Now;
            company.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            if (company.Id == "0" || string.IsNullOrEmpty(company.Id))
                company.Guid = Guid.NewGuid();
        }

        public bool DeleteCompany(CompanyInformationEntity partner) {
            return CompanyInformationProvider.Remove(partner);
        }

        /// <summary>
        /// Unlike NewCompany, no audit fields are stamped before the provider call.
        /// </summary>
        public bool ModifyCompany(CompanyInformationEntity partner) {
            return CompanyInformationProvider.Modify(partner);
        }
        /// <summary>
        /// This calls the provider's Modify, the same as ModifyCompany.
        /// </summary>
        public bool NewItem(CompanyInformationEntity partner) {
            return CompanyInformationProvider.Modify(partner);
        }

    }
}
