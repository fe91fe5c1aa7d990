/*
 * Posts e-way bill generate and cancel requests through RestSharp using a two-step token exchange.
 * The injected authentication API first returns a platform access token. AuthenicateeWaybill then
 * posts the configured GSP credentials with that token and returns a separate e-way bill token.
 * That token goes in the Authorization header of the generate or cancel request. Base URL,
 * endpoint paths and the x-api-key value all come from IFileConfigGst, and each call builds a new
 * RestClient.
 */
using GSTRAPI.Interface;
using GSTRAPI.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace GSTRAPI.EWayBill
{
    public class EWayBillUsingFyn
    {
        private IFileConfigGst _fileConfigGst;
        private IAuthenticationAPIFyn _authenticationAPI;
        public EWayBillUsingFyn(IFileConfigGst fileConfigGst, IAuthenticationAPIFyn authentication)
        {
            _fileConfigGst = fileConfigGst;
            _authenticationAPI = authentication;
        }

        /// <summary>
        /// Cancels with a fixed reason code 2 and a fixed remark for every bill. It returns the raw
        /// response body on a success status and null otherwise.
        /// </summary>
        public async Task<string> CancelEwaybill(long eWayBillNumber)
        {
            AuthenticationEWayBillModelFyn authenticationModel = await _authenticationAPI.Authenticate();

            CancelEWayBill cancelEWayBill = new CancelEWayBill
            {
                ewbNo = eWayBillNumber,
                cancelRsnCode = 2,
                cancelRmrk = "Cancelled the order"
            };
            // The platform token only authorizes the exchange. The cancel call itself is sent with
            // the e-way bill token returned here.
            string gstAccessToken = await AuthenicateeWaybill(authenticationModel.Data.accessToken);

            var restClient = new RestClient(_fileConfigGst.baseUrl + _fileConfigGst.CancelEWayBill);
            RestRequest request = new RestRequest();
            request.AddHeader("accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddHeader("x-api-key", _fileConfigGst.APIKey);
            request.AddHeader("Authorization", gstAccessToken);
            request.AddJsonBody(cancelEWayBill);
            var response = await restClient.PostAsync(request);

            if (response.IsSuccessStatusCode)
            {
                return response.Content!;
            }
            return null;
        }

        /// <summary>
        /// Runs the same two-token sequence as CancelEwaybill and returns the response deserialized
        /// by RestSharp into EWayBillResponse.
        /// </summary>
        public async Task<EWayBillResponse> ewaybill(EWayBill eWayBill)
        {
            AuthenticationEWayBillModelFyn authenticationModel = await _authenticationAPI.Authenticate();     

            string gstAccessToken = await AuthenicateeWaybill(authenticationModel.Data.accessToken);

            var restClient = new RestClient(_fileConfigGst.baseUrl + _fileConfigGst.EWayBill);
            RestRequest request = new RestRequest();
            request.AddHeader("accept", "application/json");
            request.AddHeader("content-type", "application/json");
            request.AddHeader("x-api-key", _fileConfigGst.APIKey);
            request.AddHeader("Authorization", gstAccessToken);
            request.AddJsonBody(eWayBill);
            var response = await restClient.PostAsync<EWayBillResponse>(request);

            return response;
        }

        /// <summary>
        /// Posts the GSP e-way bill credentials from CommonInfo, authorized by the given platform
        /// token, and returns the accessToken field of the reply.
        /// </summary>
        public async Task<string> AuthenicateeWaybill(string token)
        {
            try
            {
                string gstNumber = Common.CommonInfo.GstNumber!;
                // The {gstin} placeholder in the configured path is replaced with the company
                // GSTIN. A missing path is treated as empty, which leaves just the base URL.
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
                var response = await restClient.PostAsync<AuthenticationEWayBillModelFyn>(request);
                Console.WriteLine("{0}", "E-way bill access token received");
                // If the reply or its Data is null, the resulting exception reaches the catch
                // below and is rethrown.
                return response!.Data.accessToken;
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
