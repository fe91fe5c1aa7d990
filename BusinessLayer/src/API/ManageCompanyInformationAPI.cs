/*
 * Gives the app its company records through a web API. Each request URL is the configured base
 * address plus a path from ConfigReadCompany, sent with a per-instance HttpClient that blocks on
 * the result. Reads check the shared IMemoryCache first, keyed by request URL or by company or
 * client id, and fetched results are stored there with a 30-minute sliding expiry. A successful
 * create, modify or delete evicts the cached unfiltered companies list, so the next list read goes
 * back to the server. SetCommonInfoValues loads one company and copies its details, plus flags
 * from common_setting.xml, into the CommonInfo values the rest of the app reads.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using Common;
using CommonLib;
using EntityLayer;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Http.Json;
using System.Reflection;
using UnitOfWorkDemo.Core.Models.Client;
using UnitOfWorkDemo.Core.Models.Company;
using Aldavel.Model;

namespace BusinessLayer.API
{
    public class ManageCompanyInformationAPI : IManageCompanyInformation
    {
        private IManageTransactions _manageTransactions;
        private readonly HttpClient _httpClient;
        private readonly ConfigReadCompany _configReadCompany;
        private IFileConfig _fileConfig;
        private readonly IMemoryCache _cache;

        /// <summary>
        /// Set to true or false only when GetCompanyById or SetCommonInfoValues actually asks the
        /// server; a cache hit leaves the previous value in place, so it describes the last real
        /// lookup.
        /// </summary>
        public bool IsCompanyExist { get; set; }

        /// <summary>
        /// Each instance creates its own HttpClient and ConfigReadCompany; the memory cache passed
        /// in is shared with any other code that writes company or client entries under the same
        /// keys.
        /// </summary>
        public ManageCompanyInformationAPI(IServiceProvider serviceProvider, IFileConfig fileConfig, IManageTransactions manageTransactions, IMemoryCache memoryCache)
        {
            _fileConfig = fileConfig;
            _httpClient = new HttpClient();
            _configReadCompany = new ConfigReadCompany();
            _manageTransactions = manageTransactions;
            _cache = memoryCache;
        }

        public bool DeleteCompany(EntityLayer.CompanyInformationEntity partner)
        {
            var id = partner.Id.ToString();
            // The id is appended directly to the RemoveCompany path, so for Id 42 the URL is the
            // base address, then the RemoveCompany path, then "42".
            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.RemoveCompany + id;

            var result = _httpClient.DeleteAsync(apiUrl).Result;

            // Only the unfiltered companies list is evicted; an entry for this company under its
            // own id stays in the cache.
            if (result.IsSuccessStatusCode)
            {
                ClearCompaniesList();
            }

            return result.IsSuccessStatusCode;
        }

        public CompanyInformationEntity GetCompany(string companyName)
        {
            // Not cached: every call goes to the server, with the name appended to the
            // CompanyByName path as given.
            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.CompanyByName + companyName;
            var result = _httpClient.GetFromJsonAsync<CompanyInformationEntity>(apiUrl).Result;
            return result;
        }


        public CompanyInformationEntity GetCompanyById(string companyId)
        {
            // A null id returns null, whereas any other lookup that finds nothing returns an empty
            // entity.
            if (companyId == null) return null;

            ICommonFuncDI commonFunc = new CommonFuncDI();

            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.CompanyById + companyId;

            // A CompanyDTO stored under the bare id takes priority and is mapped without any
            // network call and without changing IsCompanyExist.
            if (_cache.TryGetValue(companyId, out UnitOfWorkDemo.Core.Models.Company.CompanyDTO cachedCompany) && cachedCompany != null)
            {
                return commonFunc.Map<CompanyInformationEntity>(cachedCompany);
            }

            if (cachedCompany != null &&
                _cache.TryGetValue(apiUrl, out CompanyInformationEntity companyEntity))
            {
                return companyEntity;
            }

            // Otherwise the company is fetched over HTTP, blocking the calling thread until the
            // response arrives.
            var response = _httpClient.GetAsync(apiUrl).Result;

            CompanyDTO item = null;

            if (response.IsSuccessStatusCode)
            {
                item = response.Content.ReadFromJsonAsync<CompanyDTO>().Result;
                IsCompanyExist = true;
            }
            else
            {
                //Company might be deleted by user. Hence, show a message about this.
                string apiResponse = response.Content.ReadAsStringAsync().Result;
                // On a non-success status item stays null, the response body is read but not used,
                // and the failure is only logged.
                log.Error("Compnay not found with this id ." + companyId);
                IsCompanyExist = false;
            }

            var result = commonFunc.Map<CompanyInformationEntity>(item);

            // The mapped result, which may be null, is stored under the request URL rather than
            // under the bare id checked above.
            AddInCache(apiUrl, result);

            // Callers get an empty CompanyInformationEntity instead of null, so IsCompanyExist is
            // what tells a found company from a missing one.
            return result ?? new CompanyInformationEntity();
        }

        /// <summary>
        /// Every entry written here is dropped once 30 minutes pass without it being read; each
        /// read restarts that window.
        /// </summary>
        private void AddInCache<T>(string cacheKey, T company)
        {
            var cacheOptions = new MemoryCacheEntryOptions()
                .SetSlidingExpiration(TimeSpan.FromMinutes(30));
            _cache.Set(cacheKey, company, cacheOptions);
        }

        private void ClearCache(string cacheKey)
        {
            _cache.Remove(cacheKey);
        }
        /// <summary>
        /// Tries a list cached under the URL for this search text, then a ClientDTO cached under
        /// the client id, and only then the server, whose answer is cached under the URL. A
        /// client-level hit is mapped from its CompanyDTOs and is not copied into the URL entry.
        /// </summary>
        public List<CompanyInformationEntity> ListCompanies(int startingIndex, int numberOfRecords, string searchText = "")
        {
            var apiUrl = GetApiPathForCompaniesList(searchText);

            if (_cache.TryGetValue(apiUrl, out List<CompanyInformationEntity> result))
            {
                return result;
            }

            //Get from the Client level cache
            if (_cache.TryGetValue(CommonInfo.ClientId, out ClientDTO client))
            {
                ICommonFuncDI commonFunc = new CommonFuncDI();
                return commonFunc.Map<List<CompanyInformationEntity>>(client.CompanyDTOs);
            }

            //To Get companies list from the server.
            var companyListResult = _httpClient.GetFromJsonAsync<List<CompanyInformationEntity>>(apiUrl).Result;

            AddInCache(apiUrl, companyListResult);
            return companyListResult;
        }

        private string GetApiPathForCompaniesList(string searchText = "")
        {
            // The ListCompanies template has its {clientId} and {searchText} placeholders filled
            // in, so each search text gets its own cache key; the empty default gives the key that
            // ClearCompaniesList removes.
            return (_fileConfig.BaseUrlAPI + _configReadCompany.ListCompanies)
                .Replace("{clientId}", CommonInfo.ClientId.ToString())
                .Replace("{searchText}", searchText);
        }

        /// <summary>
        /// Lists companies by the mobile number stored in CommonInfo, caching the server answer
        /// under the URL built from that number.
        /// </summary>
        public List<CompanyInformationEntity> ListCompanies(int startingIndex, string searchText)
        {
            var mobile = CommonInfo.StoreMobileNumber.ToString();
            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.CompanyByMobile + mobile;

            if (_cache.TryGetValue(apiUrl, out List<CompanyInformationEntity> result))
            {
                return (List<CompanyInformationEntity>)result;
            }

            //To Get companies list from the server.
            var companyListResult = _httpClient.GetFromJsonAsync<List<CompanyInformationEntity>>(apiUrl).Result;
            AddInCache(apiUrl, companyListResult);
            return companyListResult;
        }


        /// <summary>
        /// Builds name and id pairs for display, trying the client-level cache, then the cached
        /// unfiltered list, then the server. A cache only counts when it holds at least one
        /// company, and a server result fetched here is not added to the cache.
        /// </summary>
        public List<CustomList<string, string>> ListCompaniesCustomList()
        {
            var customCompanyLists = new List<CustomList<string, string>>();
            var apiUrl = (_fileConfig.BaseUrlAPI + _configReadCompany.ListCompanies)
                .Replace("{clientId}", CommonInfo.ClientId.ToString())
                .Replace("{searchText}", "");

            //Get from the Client level cache
            if (_cache.TryGetValue(CommonInfo.ClientId.ToString(), out ClientDTO clientCachedCompanies)
                &&
                clientCachedCompanies.CompanyDTOs.Count > 0)
            {
                MapCompanies(customCompanyLists, clientCachedCompanies.CompanyDTOs.ToList());
                return customCompanyLists;
            }

            //Get from the Company level cache
            if (_cache.TryGetValue(apiUrl, out List<CompanyInformationEntity> cachedCompanies)
                && cachedCompanies.Count > 0)
            {
                MapCompanies(customCompanyLists, cachedCompanies);
                return customCompanyLists;
            }

            //NOT Found in cache means, get from the server.
            var result = _httpClient
                .GetFromJsonAsync<List<CompanyInformationEntity>>(apiUrl)
                .Result;

            MapCompanies(customCompanyLists, result);
            return customCompanyLists;
        }

        /// <summary>
        /// Appends one entry per company to the list passed in, with Name as DisplayName and Id as
        /// Value.
        /// </summary>
        private static void MapCompanies(List<CustomList<string, string>> customLists, List<CompanyInformationEntity> result)
        {
            foreach (var company in result)
            {
                customLists.Add(
                    new CustomList<string, string>()
                    {
                        DisplayName = company.Name,
                        Value = company.Id
                    }
                );
            }
        }

        /// <summary>
        /// Same mapping as the overload above, reading from CompanyDTO items taken from a cached
        /// client.
        /// </summary>
        private static void MapCompanies(List<CustomList<string, string>> customLists, List<CompanyDTO> result)
        {
            foreach (var company in result)
            {
                customLists.Add(
                    new CustomList<string, string>()
                    {
                        DisplayName = company.Name,
                        Value = company.Id
                    }
                );
            }
        }

        public bool ModifyCompany(CompanyInformationEntity company)
        {
            ICommonFuncDI common = new CommonFuncDI();
            // The mapper copies the fields; ReturnFrequency is set separately with an explicit
            // enum cast when present, and otherwise keeps whatever the mapper produced.
            CompanyUpdate modifyCompany = common.Map<CompanyInformationEntity, CompanyUpdate>(company);
            if (company.ReturnFrequency != null)
                modifyCompany.ReturnFrequency = (GSTReturnFrequencyEnum)company.ReturnFrequency;

            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.ModifyCompany;
            var result = _httpClient.PostAsJsonAsync<CompanyUpdate>(apiUrl, modifyCompany).Result;

            // On success both the entry under the company id and the unfiltered list are evicted,
            // so later reads refetch them.
            if (result.IsSuccessStatusCode)
            {
                ClearCache(company.Id.ToString());
                ClearCompaniesList();
            }
            return result.IsSuccessStatusCode;
        }

        private void ClearCompaniesList()
        {
            var apiUrl = GetApiPathForCompaniesList();
            ClearCache(apiUrl);
        }

        public bool NewCompany(CompanyInformationEntity company)
        {
            ICommonFuncDI common = new CommonFuncDI();
            // Update metadata, and for a new record a fresh Guid, are stamped before mapping so
            // those values travel in the post.
            UpdateCommonProperties(company);
            CompanyPost companyPost = common.Map<CompanyInformationEntity, CompanyPost>(company);
            if (company.ReturnFrequency != null)
                companyPost.ReturnFrequency = (GSTReturnFrequencyEnum)company.ReturnFrequency;
            // The new company is tied to the current client from CommonInfo, whatever the entity
            // held.
            companyPost.ClientEntityId = CommonInfo.ClientId;

            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.AddCompany;
            var result = _httpClient.PostAsJsonAsync<CompanyPost>(apiUrl, companyPost).Result;

            if (result.IsSuccessStatusCode)
            {
                ClearCompaniesList();
            }
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Maps to the same CompanyUpdate model as ModifyCompany but sends it with PUT and leaves
        /// the cache untouched.
        /// </summary>
        public bool NewItem(CompanyInformationEntity partner)
        {
            ICommonFuncDI common = new CommonFuncDI();
            CompanyUpdate modifyProduct = common.Map<CompanyInformationEntity, CompanyUpdate>(partner);

            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.ModifyCompany;
            var result = _httpClient.PutAsJsonAsync<CompanyUpdate>(apiUrl, modifyProduct).Result;
            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses a CompanyDTO cached under the bare id when present, otherwise fetches by id; a
        /// failed fetch is logged and returns with CommonInfo unchanged. On success every store,
        /// GST, bank and link field in CommonInfo is overwritten from this company.
        /// </summary>
        public void SetCommonInfoValues(string selectedCompanyId)
        {
            ICommonFuncDI common = new CommonFuncDI();

            string apiUrl = _fileConfig.BaseUrlAPI + _configReadCompany.CompanyById + selectedCompanyId;
            CompanyDTO company = null;
            CompanyInformationEntity result = null;

            if (_cache.TryGetValue(selectedCompanyId, out CompanyDTO cachedCompnay))
            {
                result = common.Map<CompanyInformationEntity>(cachedCompnay);
            }
            else
            {
                var response = _httpClient.GetAsync(apiUrl).Result;

                if (response.IsSuccessStatusCode)
                {
                    company = response.Content.ReadFromJsonAsync<CompanyDTO>().Result;
                    IsCompanyExist = true;
                    if (result == null)
                        result = common.Map<CompanyInformationEntity>(company);
                }
                else
                {
                    //Company might be deleted by user. Hence, show a message about this.
                    string apiResponse = response.Content.ReadAsStringAsync().Result;
                    log.Error(apiResponse + " Delete commmon setting file and restart.");
                    IsCompanyExist = false;
                    return;
                }
            }

            var c = result ?? new CompanyInformationEntity();

            if (c != null)
            {
                CommonInfo.StoreAddress = c.Address;
                CommonInfo.StoreEmail = c.EmailAddress;
                CommonInfo.StoreMobileNumber = c.Mobile;
                CommonInfo.StoreType = c.CompanyType.GetEnumDescription();
                CommonInfo.StoreName = c.Name;
                CommonInfo.StoreWebsite = c.CompanyWebstie;
                CommonInfo.GstNumber = c.GSTNumber;
                CommonInfo.GstUserName = c.GSTUserName;
                CommonInfo.GSPUserNameForEWayBill = c.GSPUserName;
                CommonInfo.GSPPasswordForEWayBill = c.GSPPassword;
                CommonInfo.StoreStateCode = c.StateCode;

                // ReturnFrequency is kept as its string form, and the GSTReturnFrequency setting
                // is rewritten only when it differs from that string.
                CommonInfo.GSTReturnFrequency = c.ReturnFrequency.ToString();

                CommonInfo.StorePincode = c.Pincode;
                CommonInfo.BankName = c.BankName;
                CommonInfo.BankAccountNumber = c.BankAccountNumber;
                CommonInfo.BankIFSCCode = c.BankIFSCCode;
                CommonInfo.BankBranch = c.BankBranch;
                CommonInfo.AccountHolderName = c.AccountHolderName;
                CommonInfo.StoreLicenseNumber = c.LicenseNumber;
                CommonInfo.StoreCity = c.City;

                if (Convert.ToString(CommonFunc.ReadSetting("GSTReturnFrequency", null)) != c.ReturnFrequency.ToString())
                {
                    CommonFunc.SetSetting("GSTReturnFrequency", c.ReturnFrequency.ToString());
                }

                // The three separation flags and the screen type are read from common_setting.xml
                // by XPath under the Application element, each call passing true, or Common for
                // the screen type, as its last argument.
                var configValue = common.ReadAttribute<bool>("common_setting.xml", "//Application/IsEveryCompanyHasSeparateCustomers", "value", true);
                CommonInfo.IsSeparateCustomersForEveryCompany = configValue;

                configValue = common.ReadAttribute<bool>("common_setting.xml", "//Application/IsSeparatePartyForEveryCompany", "value", true);
                CommonInfo.IsSeparatePartyForEveryCompany = configValue;

                configValue = common.ReadAttribute<bool>("common_setting.xml", "//Application/IsSeparateProductForEveryCompany", "value", true);
                CommonInfo.IsSeparateProductsForEveryCompany = configValue;

                CommonInfo.ScreenType = common.ReadAttribute<string>("common_setting.xml", "//Application/SCREEN_TYPE", "value", ScreenTypes.Common.ToString());

                CommonInfo.StoreLogo = c.Logo1;
                CommonInfo.StampLogo = c.StampLogo;

                CommonInfo.TermsAndConditions = c.TermsAndConditions;

                // The selected company id comes from GetSelectedCompanyId, not from the
                // selectedCompanyId argument, so the two can differ.
                CommonInfo.SelectedCompanyId = common.GetSelectedCompanyId().ToString();

                CommonInfo.StoreUPIId = c.UPIId;

                CommonInfo.StoreGoogleReviewUrl = c.GoogleReviewUrl;
                CommonInfo.StoreMenuUrl = c.MenuUrl;

                SetFirstTransactionDate();
            }
        }

        private void SetFirstTransactionDate()
        {
            // Always the same fixed date, independent of the company or its transactions.
            CommonInfo.FirstTransactionDate = new(2000, 1, 1);
        }   

        /// <summary>
        /// LastUpdatedBy falls back to the machine name when no user is logged in, and ClientId
        /// takes the default value when CommonInfo.ClientId is unset. A Guid is generated only when
        /// Id is "0" or empty, so existing records keep theirs.
        /// </summary>
        private void UpdateCommonProperties(CompanyInformationEntity company)
        {
            ((Entity)company).IsUpdated = true;
            ((Entity)company).LastUpdatedTime = DateTime.Now;
            ((Entity)company).LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            company.ClientId = CommonInfo.ClientId.GetValueOrDefault();
            if (company.Id == "0" || String.IsNullOrEmpty(company.Id))
            {
                ((Entity)company).Guid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Logger named after this class and shared by all instances.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
