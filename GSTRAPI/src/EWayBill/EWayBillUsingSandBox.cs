/*
 * Creates and cancels e-way bills by posting JSON to configured endpoints, authenticating each
 * call in two steps. Both public methods first fetch a sandbox token through the injected
 * authenticator, then exchange it in AuthenicateeWaybill for an e-way bill token, which goes in
 * the Authorization header of the final post. Endpoint paths and the API key come from the
 * injected configuration, while the GST number and credentials come from the static
 * Common.CommonInfo. Callers need no set-up call, since every request authenticates itself.
 */
using GSTRAPI.Interface;
using GSTRAPI.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace GSTRAPI.EWayBill
{
    /// <summary>
    /// Same flow as the Fyn client, but reads the token from Access_Token on the sandbox models.
    /// </summary>
    public class EWayBillUsingSandBox
    {
        /// <summary>
        /// Holds the base URL, endpoint paths and API key; every request URL is baseUrl joined to a
        /// path by plain string concatenation, so the configured values must supply any separator.
        /// </summary>
        private IFileConfigGst _fileConfigGst;
        private IAuthenticationAPISandbox _authenticationAPI;
        public EWayBillUsingSandBox(IFileConfigGst fileConfigGst, IAuthenticationAPISandbox authentication)
        {
            _fileConfigGst = fileConfigGst;
            _authenticationAPI = authentication;
        }

        /// <summary>
        /// Cancels with fixed reason code 2; returns the body on success and null otherwise.
        /// </summary>
        public async Task<string> CancelEwaybill(long eWayBillNumber)
        {
            AuthenticationEWayBillModelSandbox authenticationModel = await _authenticationAPI.Authenticate();

            CancelEWayBill cancelEWayBill = new CancelEWayBill
            {
                ewbNo = eWayBillNumber,
                cancelRsnCode = 2,
                cancelRmrk = "Cancelled the order"
            };
            // The sandbox access token is exchanged for an e-way bill token before the call.
            string gstAccessToken = await AuthenicateeWaybill(authenticationModel.Data.Access_Token);

            var restClient = new RestClient(_fileConfigGst.baseUrl + _fileConfigGst.CancelEWayBill);
            RestRequest request = new RestRequest();
            request.AddHeader("accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddHeader("x-api-key", _fileConfigGst.APIKey);
            request.AddHeader("Authorization", gstAccessToken);
            request.AddJsonBody(cancelEWayBill);
            // The untyped post hands back the raw response so the status can be checked below.
            var response = await restClient.PostAsync(request);

            // Only a success status yields the body; any other status returns null, so the error
            // content never reaches the caller.
            if (response.IsSuccessStatusCode)
            {
                return response.Content!;
            }
            return null;
        }

        public async Task<EWayBillResponse> ewaybill(EWayBill eWayBill)
        {
            AuthenticationEWayBillModelSandbox authenticationModel = await _authenticationAPI.Authenticate();

            // No token is cached, so every creation costs two authentication round trips before
            // the real post.
            string gstAccessToken = await AuthenicateeWaybill(authenticationModel.Data.Access_Token);

            var restClient = new RestClient(_fileConfigGst.baseUrl + _fileConfigGst.EWayBill);
            RestRequest request = new RestRequest();
            request.AddHeader("accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddHeader("x-api-key", _fileConfigGst.APIKey);
            request.AddHeader("Authorization", gstAccessToken);
            request.AddJsonBody(eWayBill);
            // The response body is deserialized into EWayBillResponse and handed back unchanged.
            var response = await restClient.PostAsync<EWayBillResponse>(request);

            return response;
        }

        /// <summary>
        /// Exchanges the provider token and the GSP credentials for an e-way bill access token.
        /// </summary>
        public async Task<string> AuthenicateeWaybill(string token)
        {
            try
            {
                string gstNumber = Common.CommonInfo.GstNumber!;
                // For example, a path "auth/{gstin}" with GstNumber "G1" becomes "auth/G1", which
                // is appended to baseUrl; a null GstNumber would remove the placeholder rather
                // than fail.
                string baseUrl = _fileConfigGst.baseUrl! + (_fileConfigGst.AuthenticationEWayBill ?? "").Replace("{gstin}", gstNumber);
                Authentication authentication = new Authentication
                {
                    username = Common.CommonInfo.GSPUserNameForEWayBill,
                    password = Common.CommonInfo.GSPPasswordForEWayBill,
                };

                var restClient = new RestClient(baseUrl ?? "");
                RestRequest request = new RestRequest("");
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-source", "primary");
                request.AddHeader("x-api-key", _fileConfigGst.APIKey);
                request.AddHeader("Authorization", token);
                request.AddHeader("content-type", "application/json");
                request.AddJsonBody(authentication);
                var response = await restClient.PostAsync<AuthenticationEWayBillModelSandbox>(request);
                // Only a fixed message is written, so the token itself never reaches the console.
                Console.WriteLine("{0}", "E-way bill access token received");
                // The null-forgiving access throws NullReferenceException when the response or its
                // Data is null.
                return response!.Data.Access_Token;
            }
            catch (Exception ex)
            {
                // The bare rethrow keeps the original stack trace, so failures reach
                // CancelEwaybill and ewaybill unchanged.
                throw;
            }
        }
    }
}
