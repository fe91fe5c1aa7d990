/*
 * Fetches batch-number lists for a product from the web API. It fills a URL template from app
 * settings with the product id and with the client, company and separate-products values held in
 * Common.CommonInfo. Each call sends a GET over this instance's own HttpClient and blocks on
 * .Result until the response arrives and its JSON body is parsed into a list of BatchNumberEntity.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using EntityLayer.TableEntity;
using System.Net.Http.Json;

namespace BusinessLayer.API
{
    public class ManageBatchNumbersAPI : IManageBatchNumbers
    {
        private IFileConfig _fileConfig;
        private IManageTransactions _manageTransactions;
        private readonly HttpClient _httpClient;
        private readonly ConfigReadBatchNumber _configBatchNumber;

        public ManageBatchNumbersAPI(IServiceProvider serviceProvider, IFileConfig fileConfig, IManageTransactions manageTransactions)
        {
            _fileConfig = fileConfig;
            _configBatchNumber = new ConfigReadBatchNumber();
            _manageTransactions = manageTransactions;
            // One HttpClient is created per instance and reused for every request this object
            // sends.
            _httpClient = new HttpClient();
        }

        public List<BatchNumberEntity> GetBatchNumberByProductId(string productId)
        {
            // A null or empty id returns an empty list, and no request is sent.
            if(string.IsNullOrEmpty(productId))
            {
                return new List<BatchNumberEntity>();
            }

            // ClientId is read with GetValueOrDefault, so a null client id is sent as its type's
            // default value instead of failing.
            string? companyIdStr = Common.CommonInfo.SelectedCompanyId.ToString(), clientId = Common.CommonInfo.ClientId.GetValueOrDefault().ToString();
            var path = _fileConfig.BaseUrlAPI + _configBatchNumber.GetBatchNumberByProductId;
            // Unlike APIPath, this method inserts values without URL escaping, so each one goes
            // into the URL as its raw ToString text.
            path = path.Replace("{productId}", productId.ToString())
                .Replace("{clientId}", clientId.ToString())
                .Replace("{companyId}", companyIdStr!.ToString())
                .Replace("{isEveryCompanyHasSeparteProduct}", Common.CommonInfo.IsSeparateProductsForEveryCompany.ToString());

            HttpResponseMessage response = _httpClient.GetAsync(path).Result;
            // A non-success status returns null instead of a list, so callers must handle null as
            // well as a list.
            if (!response.IsSuccessStatusCode)
            {
                var respError = response.Content.ReadAsStringAsync().Result;

                return null!;
            }

            return response.Content.ReadFromJsonAsync<List<BatchNumberEntity>>().Result!;
        }

        /// <summary>
        /// This method has no empty-id check, so a null productId or batchNumber throws when
        /// ToString is called on it.
        /// </summary>
        public List<BatchNumberEntity> GetBatchNumberEntityByBatchNumber(string batchNumber, string productId)
        {
            string? companyIdStr = Common.CommonInfo.SelectedCompanyId.ToString(), clientId = Common.CommonInfo.ClientId.GetValueOrDefault().ToString();
            var path = _fileConfig.BaseUrlAPI + _configBatchNumber.GetBatchNumberEntityByBatchNumber;
            path = path.Replace("{productId}", productId.ToString())
                .Replace("{clientId}", clientId.ToString())
                .Replace("{batchNumber}", batchNumber.ToString())
                .Replace("{productId}", productId.ToString())
                .Replace("{companyId}", companyIdStr!.ToString())
                .Replace("{isEveryCompanyHasSeparteProduct}", Common.CommonInfo.IsSeparateProductsForEveryCompany.ToString());

            HttpResponseMessage response = _httpClient.GetAsync(path).Result;
            if (!response.IsSuccessStatusCode)
            {
                var respError = response.Content.ReadAsStringAsync().Result;
                return null!;
            }

            return response.Content.ReadFromJsonAsync<List<BatchNumberEntity>>().Result!;
        }
    }
}
