/*
 * Fetches product codes for a product from a remote web service, using blocking HTTP calls whose
 * JSON replies are deserialized straight into ProductCodeEntity lists. Each method builds its URL
 * from the file config's BaseUrlAPI plus a path from ConfigReadProductCode. The company id, client
 * id and separate-products flag are read from the static Common.CommonInfo state rather than from
 * the arguments, so that state must be set before any call. A non-success reply is read as text,
 * written to the log4net logger with a fixed hint appended, and turned into a null result.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using EntityLayer.TableEntity;
using log4net;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using UnitOfWorkDemo.Core.Models.Common;

namespace BusinessLayer.API
{
    public class ManageProductCodeAPI : IManageProductCodes
    {
        /// <summary>
        /// One HttpClient per instance, created in the constructor and shared by all five request
        /// methods.
        /// </summary>
        readonly HttpClient _httpClient;
        readonly ConfigReadProductCode _configReadProductCode;
        private IFileConfig _fileConfig;
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// The logger is named for this class, taken from the declaring type of the static
        /// initializer that runs this line.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ManageProductCodeAPI(IFileConfig fileConfig, ICommonFuncDI commonFuncDI)
        {
            _fileConfig = fileConfig;
            _commonFuncDI = commonFuncDI;
            _httpClient = new HttpClient();
            _configReadProductCode = new ConfigReadProductCode();
        }
        /// <summary>
        /// Sends productId, the company id, the client id and the separate-products flag as query
        /// values; the result is null on failure, or when the body is JSON null.
        /// </summary>
        public List<ProductCodeEntity> GetProductCodeByProductId(string productId)
        {
            CommonFuncDI _mapper = new CommonFuncDI();
            string url = _fileConfig.BaseUrlAPI + _configReadProductCode.GetProductCodeByProductId;
            string _companyId = Common.CommonInfo.SelectedCompanyId;
            // ClientId is nullable, and GetValueOrDefault turns an unset value into the Guid
            // default instead of throwing.
            Guid _clientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            url = url + $"?productId={productId}&companyId={_companyId}&clientId={_clientId}&isSeparateProductsForEveryCompany={Common.CommonInfo.IsSeparateProductsForEveryCompany}";

            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<ProductCodeEntity>>().Result;
            }
            else
            {
                string responseString = response.Content.ReadAsStringAsync().Result;
                // The error body is logged with a hint to delete the common setting file and
                // restart, and the method then falls through to return null.
                log.Error(responseString + " Delete commmon setting file and restart.");
            }
            return null;
        }
        /// <summary>
        /// This paged variant splits its inputs: productId, startIndex and numberOfRecords go in
        /// the query string, for example startIndex=40&amp;numberOfRecords=20, while the client,
        /// the company and the separate-products flag go in the POSTed SortDataProductAPI body.
        /// </summary>
        public List<ProductCodeEntity> GetProductCodeByProductId(string productId, int startIndex, int numberOfRecords, PagingControlProject.SortData sortData)
        {
            CommonFuncDI _mapper = new CommonFuncDI();
            string url = _fileConfig.BaseUrlAPI + _configReadProductCode.GetProductCodeByProductIdRange;
            SortDataProductAPI sortDataProductAPI = new SortDataProductAPI
            {
                ClientId = Common.CommonInfo.ClientId,
                    CompanyId = Common.CommonInfo.SelectedCompanyId,
                    IsSeparateProductForEveryCompany = Common.CommonInfo.IsSeparateProductsForEveryCompany                
            };
                
            string _companyId = Common.CommonInfo.SelectedCompanyId;
            Guid _clientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            url = url + $"?productId={productId}&startIndex={startIndex}&numberOfRecords={numberOfRecords}";

            var json = JsonSerializer.Serialize(sortData);
            var response = _httpClient.PostAsJsonAsync(url, sortDataProductAPI).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<ProductCodeEntity>>().Result;
            }
            else
            {
                string responseString = response.Content.ReadAsStringAsync().Result;
                log.Error(responseString + " Delete commmon setting file and restart.");
            }
            return null;            
        }
        /// <summary>
        /// Unlike the other lookups, it sends only productId, the company id and the client id,
        /// without the separate-products flag.
        /// </summary>
        public List<ProductCodeEntity> GetSoldProductCodeByProductId(string productId)
        {
            CommonFuncDI _mapper = new CommonFuncDI();
            string url = _fileConfig.BaseUrlAPI + _configReadProductCode.GetSoldProductCodeByProductId;
            string _companyId = Common.CommonInfo.SelectedCompanyId;
            Guid _clientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            url = url + $"?productId={productId}&companyId={_companyId}&clientId={_clientId}";

            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<ProductCodeEntity>>().Result;
            }
            else
            {
                string responseString = response.Content.ReadAsStringAsync().Result;
                log.Error(responseString + " Delete commmon setting file and restart.");
            }
            return null;
        }
        /// <summary>
        /// Uses the same query as GetProductCodeByProductId, including the separate-products flag,
        /// but against the unsold-codes path.
        /// </summary>
        public List<ProductCodeEntity> GetUnsoldProductCodeByProductId(string productId)
        {
            CommonFuncDI _mapper = new CommonFuncDI();
            string url = _fileConfig.BaseUrlAPI + _configReadProductCode.GetUnsoldProductCodeByProductId;
            string _companyId = Common.CommonInfo.SelectedCompanyId;
            Guid _clientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            url = url + $"?productId={productId}&companyId={_companyId}&clientId={_clientId}&isSeparateProductsForEveryCompany={Common.CommonInfo.IsSeparateProductsForEveryCompany}";

            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<ProductCodeEntity>>().Result;
            }
            else
            {
                string responseString = response.Content.ReadAsStringAsync().Result;
                log.Error(responseString + " Delete commmon setting file and restart.");
            }
            return null;
        }
        /// <summary>
        /// A null searchText becomes an empty string before escaping, so the query always carries a
        /// searchText value.
        /// </summary>
        public List<ProductCodeEntity> ListProductCodes(string searchText)
        {
            CommonFuncDI _mapper = new CommonFuncDI();
            string url = _fileConfig.BaseUrlAPI + _configReadProductCode.ListProductCodes;                        
            string _companyId = Common.CommonInfo.SelectedCompanyId;
            Guid _clientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            bool _isSeparateProductsForEveryCompany = Common.CommonInfo.IsSeparateProductsForEveryCompany;
            // The search text is escaped before it is placed in the query, so reserved characters
            // reach the service as part of the text.
            url = url + $"?searchText={Uri.EscapeDataString(searchText ?? string.Empty)}&companyId={_companyId}&clientId={_clientId}&isSeparateProductsForEveryCompany={_isSeparateProductsForEveryCompany}";
                        
            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<List<ProductCodeEntity>>().Result;
            }
            else
            {
                string responseString = response.Content.ReadAsStringAsync().Result;
                log.Error(responseString + " Delete commmon setting file and restart.");
            }
                        
            // Reached only after a non-success status has been logged.
            return null;
        }
    }
}
