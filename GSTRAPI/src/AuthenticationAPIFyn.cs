/*
 * Authenticates the configured GSTIN by posting the API key and secret as clientId and
 * clientSecret headers, and triggers OTP generation and verification. Each method builds its own
 * client through the local RestSharp wrapper, so calls share nothing beyond IFileConfigGst and
 * CommonInfo.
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
    public class AuthenticationAPIFyn : IAuthenticationAPIFyn
    {
        private IFileConfigGst _fileConfigGst;
        #region Constructor

        public AuthenticationAPIFyn(IFileConfigGst fileConfigGst)
        {
            this._fileConfigGst = fileConfigGst;
        } //AuthenticationAPIFyn

        #endregion Constructor



        public async Task<AuthenticationEWayBillModelFyn> Authenticate()
        {
            try
            {
                // The URL is the base URL plus the Authentication path, with "{gstin}" replaced by
                // CommonInfo.GstNumber.
                RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(
                    (_fileConfigGst.baseUrl + _fileConfigGst.Authentication).Replace("{gstin}", CommonInfo.GstNumber)));

                RestRequest request = new RestRequest("");
                request.AddHeader("Accept", "application/json");
                request.AddHeader("clientId", _fileConfigGst.APIKey);
                request.AddHeader("clientSecret", _fileConfigGst.SecretKey);

                // Throws HttpRequestException on a non-success status; otherwise the JSON body is
                // deserialized into the model.
                AuthenticationEWayBillModelFyn response =
                    await client.PostAsync<AuthenticationEWayBillModelFyn>(request);

                // Null-conditional access covers a null body or a null Data, and only the presence
                // of the token is logged, never its value.
                Console.WriteLine("{0}", response?.Data?.accessToken != null ? "Access token received" : "Access token not received");

                return response;

            }
            catch (Exception)
            {

                // Rethrows unchanged, so callers see the original exception and stack trace.
                throw;
            }
        } //Authenticate
              

        public async Task GenerateOTP()
        {
            string aspId = CommonInfo.GstNumber;

            RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.GenerateOTP));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");            
            // The result is dropped, and an error status does not throw here.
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
            Console.WriteLine("{0}", response);
        } //VerifyOTP
    } //AuthenticationAPIFyn
}
