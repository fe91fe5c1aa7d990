/*
 * Generates, cancels and fetches e-way bills against the endpoints configured in IFileConfigGst,
 * using HttpClient and Newtonsoft serialization. Each call replaces the {EMAIL} placeholder in its
 * configured path with the configured authentication e-mail. MasterCommon then adds the client id,
 * client secret, GSTIN and public IP headers to a new HttpClient. Generate and fetch check the
 * authentication result first and return an error-shaped response when its status_cd is "0". Each
 * method blocks on .Result and contains no await, so it runs synchronously and hands back an
 * already completed task. A null return means the HTTP status was not a success.
 */
using GSTRAPI.Interface;
using GSTRAPI.Models;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net.Http;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;

namespace GSTRAPI.EWayBill
{
    public class EWayBillUsingMaster
    {
        private IFileConfigGst _fileConfigGst;
        private IAuthenticationAPIMaster _authenticationAPI;
        /// <summary>
        /// Class-level log4net logger, used to record the URL and request body when a call fails.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

        public EWayBillUsingMaster(IFileConfigGst fileConfigGst, IAuthenticationAPIMaster authentication)
        {
            _fileConfigGst = fileConfigGst;
            _authenticationAPI = authentication;
        }

        /// <summary>
        /// Returns the deserialized cancel response on a success status and null otherwise. The
        /// reason code 2 and the remark are fixed.
        /// </summary>
        public async Task<GSTRAPI.Models.CancelEWayBillResponse> CancelEwaybill(long eWayBillNumber)
        {
            GSTRAPI.Models.CancelEWayBillResponse cancelResponse = null;
            var authenticationModel  =  _authenticationAPI.Authenticate();
            CancelEWayBill cancelEWayBill = new CancelEWayBill();
            cancelEWayBill.ewbNo = eWayBillNumber;
            cancelEWayBill.cancelRsnCode = 2;
            cancelEWayBill.cancelRmrk = "Cancelled the order";
            string baseUrl = _fileConfigGst.baseUrl + _fileConfigGst.CancelEWayBill.Replace("{EMAIL}", _fileConfigGst.EWayBillAuthenticationEmail);
            HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(baseUrl);
            MasterCommon masterCommon = new MasterCommon(_fileConfigGst);
            masterCommon.AddHeaders(httpClient);
            // JsonConvert honours any JsonProperty attributes on CancelEWayBill.
            var jsonEncoded = JsonConvert.SerializeObject(cancelEWayBill, Formatting.Indented);
            var body = new ByteArrayContent(Encoding.UTF8.GetBytes(jsonEncoded));
            body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            var restApiResponseTask = httpClient.PostAsync(baseUrl, body).Result;

            if (restApiResponseTask.IsSuccessStatusCode)
            {
                cancelResponse = JsonConvert.DeserializeObject<CancelEWayBillResponse>(restApiResponseTask.Content.ReadAsStringAsync().Result);
            }
            return cancelResponse;
        }

        /// <summary>
        /// Returns the deserialized generation response, or null when the HTTP status is not a
        /// success.
        /// </summary>
        public async Task<EWayBillResponse> ewaybill(EWayBill eWayBill, bool shippedBySelf)
        {
            EWayBillResponse eWayBillResponse = null;
            string baseUrl = null;
            string jsonEncoded = null;
            try
            {
                var token = _authenticationAPI.Authenticate();
                // status_cd "0" marks an authentication failure. The token's Error is reused as
                // the response error, with status_desc appended to its message, and no HTTP call
                // is made.
                if (token?.status_cd == "0")
                {
                    eWayBillResponse = new EWayBillResponse();
                    eWayBillResponse.Error = token.Error;
                    eWayBillResponse.status_cd = "0";
                    eWayBillResponse.Error.Message = eWayBillResponse.Error.Message + " " + token.status_desc;
                    return eWayBillResponse;
                }
                baseUrl = _fileConfigGst.baseUrl + _fileConfigGst.EWayBill.Replace("{EMAIL}", _fileConfigGst.EWayBillAuthenticationEmail);
                // This client negotiates only TLS 1.2 or 1.3, unlike the default clients in the
                // other two methods.
                HttpClient httpClient = new HttpClient(new HttpClientHandler { SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13 });
                httpClient.BaseAddress = new Uri(baseUrl);
                MasterCommon masterCommon = new MasterCommon(_fileConfigGst);
                masterCommon.AddHeaders(httpClient);
                // JsonConvert applies EWayBill's NullValueHandling.Ignore attributes, so transport
                // fields that are null are left out of the body.
                jsonEncoded = JsonConvert.SerializeObject(eWayBill, Formatting.Indented);
                var body = new ByteArrayContent(Encoding.UTF8.GetBytes(jsonEncoded));
                body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var restApiResponseTask = httpClient.PostAsync(baseUrl, body).Result;
               
                if (restApiResponseTask.IsSuccessStatusCode)
                {
                    eWayBillResponse = JsonConvert.DeserializeObject<EWayBillResponse>(restApiResponseTask.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    log.Info("API Path For eWayBill Generation :  " + baseUrl);
                    log.Info("Model " + jsonEncoded);
                }
                return eWayBillResponse;
            }
            catch (Exception err)
            {
                log.Info("API Path For eWayBill Generation :  " + baseUrl);
                log.Info("Model " + jsonEncoded);
                // Logs the same diagnostics as the failure branch, then rethrows with the original
                // stack.
                throw;
            }
        }

        /// <summary>
        /// Fetches one e-way bill by number and returns it deserialized, or null on a failing
        /// status. The auth-failure short-circuit is the same as in ewaybill.
        /// </summary>
        public async Task<GSTRAPI.Models.GetEWayBillResponse> GetEwayBillBy(string eWayBillNumber)
        {
            GSTRAPI.Models.GetEWayBillResponse eWayBillResponse = null;
            string baseUrl = null;
            string jsonEncoded = null;
            try
            {
                var token = _authenticationAPI.Authenticate();
                if (token?.status_cd == "0")
                {
                    eWayBillResponse = new GetEWayBillResponse();
                    eWayBillResponse.Error = token.Error;
                    eWayBillResponse.status_cd = "0";
                    eWayBillResponse.Error.Message = eWayBillResponse.Error.Message + " " + token.status_desc;
                    return eWayBillResponse;
                }
                var apiPath = _fileConfigGst.GetEWayBill;
                apiPath = apiPath.Replace("{EMAIL}", _fileConfigGst.EWayBillAuthenticationEmail) ?? "";
                // Three placeholders in the configured path are filled: {EMAIL}, {ewbno} with the
                // bill number, and {AND} with "&". This lets the query-string separator be written
                // in configuration without a literal ampersand.
                apiPath = apiPath.Replace("{ewbno}", eWayBillNumber) ?? "";
                apiPath = apiPath.Replace("{AND}", "&");
                baseUrl = _fileConfigGst.baseUrl + apiPath;
                HttpClient httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(baseUrl);
                MasterCommon masterCommon = new MasterCommon(_fileConfigGst);
                masterCommon.AddHeaders(httpClient);
                
                var restApiResponseTask = httpClient.GetAsync(baseUrl).Result;

                if (restApiResponseTask.IsSuccessStatusCode)
                {
                    eWayBillResponse = JsonConvert.DeserializeObject<GSTRAPI.Models.GetEWayBillResponse>(restApiResponseTask.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    log.Info("API Path For eWayBill Generation :  " + baseUrl);
                    // jsonEncoded is never assigned on this GET path, so the Model line logs
                    // nothing after the label.
                    log.Info("Model " + jsonEncoded);
                }
                return eWayBillResponse;
            }
            catch (Exception err)
            {
                log.Info("API Path For eWayBill Generation :  " + baseUrl);
                log.Info("Model " + jsonEncoded);
                throw;
            }
        }
    }
}
