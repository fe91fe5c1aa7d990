/*
 * Requests an authentication response for the configured GSTIN and triggers OTP generation and
 * verification. Each call builds its own client from endpoint paths in IFileConfigGst and keeps no
 * state. AuthenticateSandbox and Authenticate reach the same URL, the base URL plus the
 * Authentication path with "{gstin}" replaced by CommonInfo.GstNumber, and both send the API key
 * and secret as clientId and clientSecret headers. They differ on failure: the first throws
 * HttpRequestException on a non-success status, while the second returns null. The OTP methods
 * send only accept and x-api-version headers.
 */
using Common;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GSTRAPI
{
    public class AuthenticationAPI : IAuthenticationAPI
    {
        private IFileConfigGst _fileConfigGst;
        #region Constructor

        public AuthenticationAPI(IFileConfigGst fileConfigGst)
        {
            this._fileConfigGst = fileConfigGst;
        } //AuthenticationAPI

        #endregion Constructor

        /// <summary>
        /// Authentication during the 2Feb-2ndMarch'24 launching of New Master GST Applications
        /// </summary>
        public async Task<AuthenticationEWayBillModel> AuthenticateSandbox()
        {
            try
            {
                // To get Authentication Information
                RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(
                    (_fileConfigGst.baseUrl + _fileConfigGst.Authentication).Replace("{gstin}", CommonInfo.GstNumber)));
                // An empty resource sends the request to the client's base URL exactly as built
                // above.
                RestRequest request = new RestRequest("");
                request.AddHeader("Accept", "application/json");
                request.AddHeader("clientId", _fileConfigGst.APIKey);
                request.AddHeader("clientSecret", _fileConfigGst.SecretKey);
                // PostAsync<T> in the local RestSharp wrapper throws on a non-success status and
                // otherwise deserializes the JSON body into the model.
                AuthenticationEWayBillModel response =
                    await client.PostAsync<AuthenticationEWayBillModel>(request);                

                return response;
            }
            catch (Exception)
            {

                // Only rethrows, so any network or JSON error reaches the caller with its original
                // stack trace.
                throw;
            }
        }

        public async Task<AuthenticationEWayBillModel> Authenticate()
        {
            AuthenticationEWayBillModel response = null;
            string apiUrl = _fileConfigGst.baseUrl+_fileConfigGst.Authentication;
            apiUrl = apiUrl.Replace("{gstin}", CommonInfo.GstNumber);
            HttpResponseMessage httpResponseMessage;

            // A new HttpClient is made per call, so the default headers added below apply to this
            // one post only.
            var httpClient = new HttpClient { BaseAddress = new Uri(apiUrl) };
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Add("clientId", _fileConfigGst.APIKey);
            httpClient.DefaultRequestHeaders.Add("clientSecret", _fileConfigGst.SecretKey);

            // Null content means no body is posted, and ConfigureAwait(false) resumes without the
            // caller's synchronization context.
            httpResponseMessage = await httpClient.PostAsync(apiUrl, null).ConfigureAwait(false);
            
            // On any non-success status the response stays null instead of an exception being
            // thrown.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var apiResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                response = JsonConvert.DeserializeObject<AuthenticationEWayBillModel>(apiResponse);
            }
            
            return response;

        } //Authenticate
               

        public async Task GenerateOTP()
        {
            string aspId = CommonInfo.GstNumber;

            // No "{gstin}" replacement is done here, so the configured OTP path is used as-is.
            RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.GenerateOTP));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");            
            // The non-generic PostAsync does not throw on an error status, and its result is
            // dropped, so the caller gets no outcome.
            await client.PostAsync(request);
        } //GenerateOTP

        public async Task VerifyOTP()
        {
            string aspId = CommonInfo.GstNumber;
            string username = CommonInfo.GstUserName;

            RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.VerifyOTP));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");            
            RestSharp.ResultReturn response = await client.PostAsync(request);
            // Writes the raw response body to the console without checking the status.
            Console.WriteLine("{0}", response.Content);
        } //VerifyOTP
    } //AuthenticationAPI
}
