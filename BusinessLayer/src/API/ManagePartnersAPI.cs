/*
 * Implements the partner (party) operations of IManagePartners by calling a remote web API over
 * HTTP rather than working on local data. Each method joins _fileConfig.BaseUrlAPI with a route
 * template from ConfigReadParty and fills in its {placeholders}: ids, escaped names, paging
 * numbers or the current company. It then sends a GET, POST or DELETE on the one HttpClient the
 * instance owns and deserializes the JSON reply. Company, client, user and the separate-party flag
 * come from the static Common.CommonInfo or from CommonFuncDI. Most methods block on .Result,
 * while the Async variants await, and NewPartner stamps audit fields through
 * UpdateCommonProperties before mapping the entity to a DTO.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using UnitOfWorkDemo.Core.Models.Common;
using UnitOfWorkDemo.Core.Models.Party;

namespace BusinessLayer.API
{
    public class ManagePartnersAPI : IManagePartners
    {
        /// <summary>
        /// Created in the constructor and reused for every request of this instance; it has no
        /// BaseAddress, so each method builds an absolute URL.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Supplies route templates such as RemoveParty or PartiesByRange. Their {id}, {companyId}
        /// and similar tokens are filled with string.Replace: replacing a token the template lacks
        /// does nothing, and a token left unreplaced stays in the URL as text.
        /// </summary>
        private readonly ConfigReadParty _config;
        /// <summary>
        /// Gives the selected company id to most methods and maps entities to DTOs for
        /// ModifyPartner and NewPartner.
        /// </summary>
        private readonly CommonLib.ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Provides BaseUrlAPI, the prefix of every URL; it is joined by plain concatenation, so
        /// any separator between it and a route must come from one of the two strings.
        /// </summary>
        private IFileConfig _fileConfig;

        /// <summary>
        /// The route config, HttpClient and CommonFuncDI are constructed directly here, so each
        /// instance has its own copies.
        /// </summary>
        public ManagePartnersAPI(IServiceProvider serviceProvider, IFileConfig fileConfig)
        {
            _fileConfig = fileConfig;
            _config = new ConfigReadParty();
            _httpClient=new HttpClient();
            _commonFuncDI = new CommonLib.CommonFuncDI();
        }

        /// <summary>
        /// The web API has no route for this; nothing calls it.
        /// </summary>
        public bool DeleteAllPartner()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends DELETE to the RemoveParty route with the partner's id, unescaped, and the company
        /// from Common.CommonInfo. The result only says whether the status was 2xx; the body is not
        /// read. .Result blocks the calling thread until the reply arrives.
        /// </summary>
        public bool DeletePartner(PartnerEntity partner)
        {
            var id = partner.Id.ToString();
            var url = (_fileConfig.BaseUrlAPI + _config.RemoveParty)
             .Replace("{id}", id)
             .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId);
            var response = _httpClient.DeleteAsync(url).Result;
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Looks a party up by id and wraps it in a list of zero or one items, where a JSON null
        /// body gives an empty list. GetFromJsonAsync throws on a non-2xx status, and through
        /// .Result that exception arrives wrapped in an AggregateException rather than as an empty
        /// list.
        /// </summary>
        public List<PartnerEntity> GetCustomer(string id)
        {
            var url = (_fileConfig.BaseUrlAPI + _config.PartyById)
                      .Replace("{id}", id)
                      .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId);

            var result = _httpClient.GetFromJsonAsync<PartnerEntity>(url).Result;
            if (result == null)
            {
                return new List<PartnerEntity>();
            }
            var data = new List<PartnerEntity>();
            data.Add(result);
            return data;
        }

        /// <summary>
        /// Same request and result shape as GetCustomer; both call the PartyById route.
        /// </summary>
        public List<PartnerEntity> GetParty(string id)
        {
            var url = (_fileConfig.BaseUrlAPI + _config.PartyById)
                 .Replace("{id}", id)
                 .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId);

            var result = _httpClient.GetFromJsonAsync<PartnerEntity>(url).Result;
            if (result == null)
            {
                return new List<PartnerEntity>();
            }
            var data = new List<PartnerEntity>();
            data.Add(result);
            return data;
        }
        /// <summary>
        /// Awaited form of GetParty: the calling thread is not blocked, and a failed status
        /// surfaces as HttpRequestException itself, not wrapped.
        /// </summary>
        public async Task<List<PartnerEntity>> GetPartyByIdAsync(string id)
        {
            var url = (_fileConfig.BaseUrlAPI + _config.PartyById)
                  .Replace("{id}", id)
                 .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId);

            var result = await _httpClient.GetFromJsonAsync<PartnerEntity>(url);
            if (result == null)
            {
                return new List<PartnerEntity>();
            }
            var data = new List<PartnerEntity>();
            data.Add(result);
            return data;
        }

        /// <summary>
        /// The name is escaped with Uri.EscapeDataString so spaces or &amp; cannot break the query,
        /// e.g. "A &amp; B" becomes "A%20%26%20B". The flag is written by bool.ToString as "True"
        /// or "False". Here the company comes from Common.CommonInfo.SelectedCompanyId, while the
        /// duplicate checks and list methods use _commonFuncDI.GetSelectedCompanyId().
        /// </summary>
        public List<PartnerEntity> GetPartyByName(string partyName)
        {
            var url = (_fileConfig.BaseUrlAPI + _config.PartyByName)
                 .Replace("{name}", Uri.EscapeDataString(partyName))
                 .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId)
                 .Replace("{clientId}", Common.CommonInfo.ClientId.ToString())
                 .Replace("{isSeparatePartyForEveryCompany}", Common.CommonInfo.IsSeparatePartyForEveryCompany.ToString());

            var result = _httpClient.GetFromJsonAsync<PartnerEntity>(url).Result;
            if (result == null)
            {
                return new List<PartnerEntity>();
            }
            var data = new List<PartnerEntity>();
            data.Add(result);
            return data;
        }

        /// <summary>
        /// Awaited twin of GetPartyByName, with the same URL and the same zero-or-one list.
        /// </summary>
        public async Task<List<PartnerEntity>> GetPartyByNameAsync(string partyName)
        {
            var url = (_fileConfig.BaseUrlAPI + _config.PartyByName)
                 .Replace("{name}", Uri.EscapeDataString(partyName))
                 .Replace("{companyId}", Common.CommonInfo.SelectedCompanyId)
                 .Replace("{clientId}", Common.CommonInfo.ClientId.ToString())
                 .Replace("{isSeparatePartyForEveryCompany}", Common.CommonInfo.IsSeparatePartyForEveryCompany.ToString());

            var result = await _httpClient.GetFromJsonAsync<PartnerEntity>(url);
            if (result == null)
            {
                return new List<PartnerEntity>();
            }
            var data = new List<PartnerEntity>();
            data.Add(result);
            return data;
        }

        /// <summary>
        /// Uses GetAsync and checks the status itself, so any non-2xx reply yields an empty list
        /// instead of an exception, and callers cannot tell a failed call from no match. A null
        /// JSON body also yields an empty list. partnerId is inserted unescaped.
        /// </summary>
        public List<PartnerEntity> IsCustomerAlreadyExistByName(string partnerId, string name)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.IsCustomerAlreadyExistByName)
                .Replace("{partnerId}", partnerId)
                .Replace("{name}", Uri.EscapeDataString(name))
                .Replace("{companyId}", companyId);
            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<PartnerEntity>>().Result ?? new List<PartnerEntity>();
            }
            return new List<PartnerEntity>();
        }

        /// <summary>
        /// Same pattern as IsCustomerAlreadyExistByName, against the IsDealerAlreadyExistByName
        /// route.
        /// </summary>
        public List<PartnerEntity> IsDealerAlreadyExistByName(string partnerId, string name)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.IsDealerAlreadyExistByName)
                .Replace("{partnerId}", partnerId)
                .Replace("{name}", Uri.EscapeDataString(name))
                .Replace("{companyId}", companyId);
            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<PartnerEntity>>().Result ?? new List<PartnerEntity>();
            }
            return new List<PartnerEntity>();
        }

        /// <summary>
        /// Queries the PartiesIQueryable route with the id and GST number and returns the first
        /// match, or null when the list is empty. Unlike the name lookups, gstNumber and id are
        /// inserted without escaping, so they must already be URL-safe.
        /// </summary>
        public PartnerEntity? IsDuplicateGSTNumber(string gstNumber, string id)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.PartiesIQueryable)
                .Replace("{id}", id)
                .Replace("{gstNumber}", gstNumber)
                .Replace("{companyId}", companyId);
             var partner=  _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result
                  .FirstOrDefault();
            return partner ?? null;
        }

        /// <summary>
        /// Name-only duplicate check with no partnerId; as in the customer and dealer versions,
        /// failure statuses yield an empty list.
        /// </summary>
        public List<PartnerEntity> IsPartyAlreadyExistByName(string name)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.IsPartyAlreadyExistByName)
                .Replace("{name}", Uri.EscapeDataString(name))
                .Replace("{companyId}",companyId);
            var response= _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<PartnerEntity>>().Result ?? new List<PartnerEntity>();
            }
            return new List<PartnerEntity>();
        }

        /// <summary>
        /// The company id is appended to the end of the PartiesCustomer route rather than replacing
        /// a token, so that route must end where the id belongs.
        /// </summary>
        public List<PartnerEntity> ListCustomers()
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = _fileConfig.BaseUrlAPI + _config.PartiesCustomer +companyId;
            return _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result 
                ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// Paged customer list. sortData must be a PagingControlProject.SortData or the cast throws
        /// InvalidCastException. The converted object gets the Client people type, the search text
        /// (null becomes empty), company, client and the separate-party flag, and goes as the POST
        /// body, while the page bounds go into the URL. E.g. startingIndex 20 and numberOfRecords
        /// 10 replace {startingIndex} and {numberOfRecords} with 20 and 10.
        /// </summary>
        public List<PartnerEntity> ListCustomers(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var data = CommonBusniess.ConvertToSortDataPartyAPI((PagingControlProject.SortData)sortData);
            data.PeopleType = PeopleType.Client;
            data.SearchText = searchText??"";
            data.CompanyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            data.IsSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany;
            data.ClientId = Common.CommonInfo.ClientId;
            var endpoint = _config.PartiesByRange
            .Replace("{startingIndex}", startingIndex.ToString())
            .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var url= _fileConfig.BaseUrlAPI + endpoint;
            var response = _httpClient.PostAsJsonAsync(url, data).Result;
            response?.EnsureSuccessStatusCode(); // This will throw if not successful
            return response?.Content.ReadFromJsonAsync<List<PartnerEntity>>().Result ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// Like ListCustomers(), with the PartiesSupplier route and the company id appended at the
        /// end.
        /// </summary>
        public List<PartnerEntity> ListDealers()
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = _fileConfig.BaseUrlAPI + _config.PartiesSupplier+ companyId;
            return _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result ??
                 new List<PartnerEntity>();
        }
        /// <summary>
        /// Uses ConvertToSortDataAPI, not the Party variant, and sets only SearchText; people type,
        /// company and client are whatever the converter produces. Same PartiesByRange route and
        /// throwing behaviour as the paged ListCustomers.
        /// </summary>
        public List<PartnerEntity> ListDealers(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var data = CommonBusniess.ConvertToSortDataAPI((PagingControlProject.SortData)sortData);
            data.SearchText= searchText ?? "";
            var endpoint = _config.PartiesByRange
            .Replace("{startingIndex}", startingIndex.ToString())
            .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var url = _fileConfig.BaseUrlAPI + endpoint;
            var response = _httpClient.PostAsJsonAsync(url, data).Result;
            response?.EnsureSuccessStatusCode(); // This will throw if not successful
            return response?.Content.ReadFromJsonAsync<List<PartnerEntity>>().Result ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// Plain GET of the ListParties route with no company id in the URL.
        /// </summary>
        public List<PartnerEntity> ListPartners_Not_IN_USE()
        {
            var url = _fileConfig.BaseUrlAPI + _config.ListParties;
            return _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result
                    ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// A null searchText becomes an empty string before escaping, and escaping keeps characters
        /// such as / or ? from splitting the path.
        /// </summary>
        public List<PartnerEntity> ListPartners(string searchText) 
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.PartiesSearchText)
                .Replace("{searchText}", Uri.EscapeDataString(searchText ?? string.Empty))
                .Replace("{companyId}", companyId);
            return _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result
                   ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// The POST is waited on with .Result, and only the body read is awaited. Because await
        /// binds tighter than ??, a null JSON body gives an empty list. Like ListDealers, it sets
        /// only SearchText on the converted sort data.
        /// </summary>
        public async Task<List<PartnerEntity>> ListPartners(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var data = CommonBusniess.ConvertToSortDataPartyAPI((PagingControlProject.SortData)sortData);
            data.SearchText = searchText ?? "";
            var endpoint = _config.PartiesByRange
            .Replace("{startingIndex}", startingIndex.ToString())
            .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var url = _fileConfig.BaseUrlAPI + endpoint;
            var response = _httpClient.PostAsJsonAsync(url, data).Result;
            response?.EnsureSuccessStatusCode(); // This will throw if not successful
            return await response?.Content.ReadFromJsonAsync<List<PartnerEntity>>()
                ?? new List<PartnerEntity>();
        }
        /// <summary>
        /// Fully awaited version of the paged ListPartners, with the same request body, URL and
        /// null handling.
        /// </summary>
        public async Task<List<PartnerEntity>> ListPartnersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            var data = CommonBusniess.ConvertToSortDataPartyAPI((PagingControlProject.SortData)sortData);
            data.SearchText = searchText ?? "";
            var endpoint = _config.PartiesByRange
            .Replace("{startingIndex}", startingIndex.ToString())
            .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var url = _fileConfig.BaseUrlAPI + endpoint;
            var response= await _httpClient.PostAsJsonAsync(url, data);
            response?.EnsureSuccessStatusCode(); // This will throw if not successful
            return await response?.Content.ReadFromJsonAsync<List<PartnerEntity>>()
                ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// Reads a bare JSON number as the count for the company appended to the PartiesCount
        /// route; a non-2xx status throws rather than returning 0.
        /// </summary>
        public int ListPartnersCount()
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = _fileConfig.BaseUrlAPI + _config.PartiesCount+ companyId;
            return _httpClient.GetFromJsonAsync<int>(url).Result;
        }

        /// <summary>
        /// The date is sent as yyyy-MM-dd, with a four-digit year and two-digit month and day, so
        /// the time of day is dropped.
        /// </summary>
        public List<PartnerEntity> ListPartnersWithSelAnniversary(DateTime dateTime)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.ListPartnersWithSelAnniversary)
                 .Replace("{dateTime}", dateTime.ToString("yyyy-MM-dd"))
                 .Replace("{companyId}", companyId);
            var result = _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result;
            return result ?? new List<PartnerEntity>();
        }
        /// <summary>
        /// Same as ListPartnersWithSelAnniversary, against the date-of-birth route.
        /// </summary>
        public List<PartnerEntity> ListPartnersWithSelDateOfBirth(DateTime dateTime)
        {
            var companyId = Convert.ToString(_commonFuncDI.GetSelectedCompanyId());
            var url = (_fileConfig.BaseUrlAPI + _config.ListPartnersWithSelDateOfBirth)
                .Replace("{dateTime}", dateTime.ToString("yyyy-MM-dd"))
                .Replace("{companyId}", companyId);
            var result = _httpClient.GetFromJsonAsync<List<PartnerEntity>>(url).Result;
            return result ?? new List<PartnerEntity>();
        }

        /// <summary>
        /// Maps the entity to PartyUpdateDTO, adds the separate-party flag and POSTs it. The result
        /// is the bool in the reply body, so a 2xx reply whose body is false still gives false, and
        /// a non-2xx reply gives false unread. UpdateCommonProperties is not called, so audit
        /// fields go as the caller set them.
        /// </summary>
        public bool ModifyPartner(PartnerEntity partner)
        {
            var partnerUpdateDTO = _commonFuncDI.Map<PartnerEntity, PartyUpdateDTO>(partner);
            partnerUpdateDTO.isSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany;
            var url = _fileConfig.BaseUrlAPI + _config.ModifyParty;
            var response = _httpClient.PostAsJsonAsync(url, partnerUpdateDTO).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<bool>().Result;
            }
            return false;
        }
        /// <summary>
        /// Sends the mapped update DTO together with the images in a PartnerAndImageUpdateDTO,
        /// mapped through the single-type-argument Map overload. Here success is judged by status
        /// code alone and the body is ignored.
        /// </summary>
        public bool ModifyPartner(PartnerEntity partner, List<ImageModel> images)
        {
            var partnerUpdateDTO = _commonFuncDI.Map<PartyUpdateDTO>(partner);
            partnerUpdateDTO.isSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany;

            var partnerUpdate=new PartnerAndImageUpdateDTO() { Partner= partnerUpdateDTO,Images=images };
            var url = _fileConfig.BaseUrlAPI + _config.ModifyPartnerWithDocuments;
            var response = _httpClient.PostAsJsonAsync(url, partnerUpdate).Result;
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// UpdateCommonProperties must run before the mapping so the stamped company, client, times
        /// and Guid are copied into the DTO; it also changes the caller's partner object. Returns
        /// whether the status was 2xx.
        /// </summary>
        public bool NewPartner(PartnerEntity partner)
        {
            UpdateCommonProperties(partner);
            var partnerNewDTO = _commonFuncDI.Map<PartyNewDTO>(partner);
            partnerNewDTO.isSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany;

            var url = _fileConfig.BaseUrlAPI + _config.AddParty;
            var response = _httpClient.PostAsJsonAsync(url, partnerNewDTO).Result;
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same stamping and mapping as NewPartner, with the images wrapped alongside in a
        /// PartnerAndImageNewDTO and posted to the AddPartnerWithDocuments route.
        /// </summary>
        public bool NewPartner(PartnerEntity partner, List<ImageModel> images)
        {
            UpdateCommonProperties(partner);
            var partnerNewDTO = _commonFuncDI.Map<PartyNewDTO>(partner);
            partnerNewDTO.isSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany;
            var partnerNew = new PartnerAndImageNewDTO() { Partner = partnerNewDTO, Images = images };
            var url = _fileConfig.BaseUrlAPI + _config.AddPartnerWithDocuments;
            var response = _httpClient.PostAsJsonAsync(url, partnerNew).Result;
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Fills in context on a partner before it is sent. Being static, it builds its own
        /// CommonFuncDI for the company id instead of using the instance field. CompanyId,
        /// CreatedTime and ClientId are set only when empty, keeping existing values, whereas
        /// IsUpdated, LastUpdatedTime and LastUpdatedBy are overwritten on every call.
        /// </summary>
        internal static void UpdateCommonProperties(PartnerEntity partner)
        {
            if (string.IsNullOrEmpty(partner.CompanyId))
            {
                partner.CompanyId = Convert.ToString(new CommonLib.CommonFuncDI().GetSelectedCompanyId());
            }
            if (!partner.CreatedTime.HasValue)
            {
                // DateTime.Now is local time, not UTC, and the same holds for LastUpdatedTime
                // below.
                partner.CreatedTime = DateTime.Now;
            }
            if (partner.ClientId == null || partner.ClientId == Guid.Empty)
            {
                partner.ClientId = Common.CommonInfo.ClientId;
            }
            partner.IsUpdated = true;
            partner.LastUpdatedTime = DateTime.Now;
            // The logged-in user id is preferred; when it is null the machine name is recorded
            // instead.
            partner.LastUpdatedBy = (Common.CommonInfo.LoggedInUserId == null) ? Common.CommonInfo.MachineName : Common.CommonInfo.LoggedInUserId;
            // Only an Id of "0" or empty gets a fresh Guid; any other Id keeps its existing Guid.
            if (partner.Id == "0" || string.IsNullOrEmpty(partner.Id))
            {
                 partner.Guid = Guid.NewGuid();
           }
        }

        /// <summary>
        /// Body of the AddPartnerWithDocuments POST; PostAsJsonAsync uses web serializer defaults,
        /// so the properties go out in camelCase as partner and images.
        /// </summary>
        public class PartnerAndImageNewDTO
        {
            public PartyNewDTO Partner { get; set; }
            public List<ImageModel> Images { get; set; }
        }

        /// <summary>
        /// Body of the ModifyPartnerWithDocuments POST, shaped like PartnerAndImageNewDTO but
        /// carrying the update DTO.
        /// </summary>
        public class PartnerAndImageUpdateDTO
        {
            public PartyUpdateDTO Partner { get; set; }
            public List<ImageModel> Images { get; set; }
        }
    }
}
