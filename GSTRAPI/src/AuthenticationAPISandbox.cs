/*
 * Authenticates the configured GSTIN against a sandbox-style endpoint and triggers OTP generation
 * and verification. Each call builds a fresh client from paths in IFileConfigGst.
 * AuthenticateSandbox sends the key and secret as x-api-key and x-api-secret along with an
 * x-api-version header, and throws HttpRequestException on a non-success status. Authenticate
 * targets the same URL but sends the key and secret as clientId and clientSecret, and returns null
 * instead of throwing. Both replace "{gstin}" in the URL with CommonInfo.GstNumber, and the OTP
 * methods print the raw response body.
 */
using System;
using System.Threading.Tasks;
using Common;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using Newtonsoft.Json;
using RestSharp;

namespace GSTRAPI
{
    public class AuthenticationAPISandbox : IAuthenticationAPISandbox
    {
        private IFileConfigGst _fileConfigGst;
        #region Constructor

        public AuthenticationAPISandbox(IFileConfigGst fileConfigGst)
        {
            this._fileConfigGst = fileConfigGst;
        } //AuthenticationAPISandbox

        #endregion Constructor



        public async Task<AuthenticationEWayBillModelSandbox> AuthenticateSandbox()
        {
            try
            {
                RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(
                    (_fileConfigGst.baseUrl + _fileConfigGst.Authentication).Replace("{gstin}", CommonInfo.GstNumber)));

                RestRequest request = new RestRequest("");
                request.AddHeader("Accept", "application/json");
                // This method's credential header names differ from Authenticate's, so the two are
                // not interchangeable against the same server.
                request.AddHeader("x-api-version", "1.0");
                request.AddHeader("x-api-key", _fileConfigGst.APIKey);
                request.AddHeader("x-api-secret", _fileConfigGst.SecretKey);

                // Throws on a non-success status; otherwise the JSON body is deserialized into the
                // model.
                AuthenticationEWayBillModelSandbox response =
                    await client.PostAsync<AuthenticationEWayBillModelSandbox>(request);

                // Null-conditional access covers a missing body or Data, and only the token's
                // presence is logged.
                Console.WriteLine("{0}", response?.Data?.Access_Token != null ? "Access token received" : "Access token not received");

                return response;

            }
            catch (Exception)
            {

                // Rethrows unchanged with the original stack trace.
                throw;
            }
        }

        public async Task<AuthenticationEWayBillModelSandbox> Authenticate()
        {
            AuthenticationEWayBillModelSandbox response = null;
            string apiUrl = _fileConfigGst.baseUrl + _fileConfigGst.Authentication;
            apiUrl = apiUrl.Replace("{gstin}", CommonInfo.GstNumber);
            System.Net.Http.HttpResponseMessage httpResponseMessage;

            // A new client per call, so the default headers below apply to this post only.
            var httpClient = new System.Net.Http.HttpClient { BaseAddress = new Uri(apiUrl) };
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Add("clientId", _fileConfigGst.APIKey);
            httpClient.DefaultRequestHeaders.Add("clientSecret", _fileConfigGst.SecretKey);

            // Posts with no body, and ConfigureAwait(false) resumes without the caller's context.
            httpResponseMessage = await httpClient.PostAsync(apiUrl, null).ConfigureAwait(false);

            // A non-success status leaves response null instead of throwing.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                var apiResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                response = JsonConvert.DeserializeObject<AuthenticationEWayBillModelSandbox>(apiResponse);
            }

            return response;

        } //Authenticate

        

        public async Task GenerateOTP()
        {
            string aspId = CommonInfo.GstNumber;

            RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.GenerateOTP));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");            
            // Does not throw on an error status; the body is printed whatever the outcome.
            RestSharp.ResultReturn response = await client.PostAsync(request);
            Console.WriteLine("{0}", response.Content);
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
            Console.WriteLine("{0}", response.Content);
        } //VerifyOTP
    } //AuthenticationAPISandbox
}
