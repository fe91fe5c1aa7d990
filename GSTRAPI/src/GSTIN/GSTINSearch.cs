/*
 * Looks up a GST number's trade name, status fields and addresses, and an HSN code's description,
 * over HTTP using URLs and credentials read from IFileConfigGst. GSTINSearch fills a placeholder
 * in the configured search URL and hands the URL to CommonAPI.GetRequest, which yields a
 * GSTUserModel holding one PRADR address and an adadr array. HSNDetail first authenticates through
 * IAuthenticationAPIMaster. Only if that does not report status_cd "0" does it build the HSN URL,
 * add headers through MasterCommon and read the reply with Newtonsoft.Json into HSNResponse.
 */
using CommonLib;
using EntityLayer;
using GSTRAPI.EWayBill;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using System;
using System.Linq;

namespace GSTRAPI.GSTIN
{
    public class GSTINSearch
    {
        /// <summary>
        /// Supplies the base URL and the search path that every lookup reads.
        /// </summary>
        IFileConfigGst _fileConfigGst;
        public GSTINSearch( IFileConfigGst fileConfigGst)
        {
            _fileConfigGst = fileConfigGst;
        }
        public GSTUserModel GetGSTUserDetail(string gstNumber)
        {
            
            GSTUserModel result = new GSTUserModel();
            // A new CommonAPI is built for each lookup from the same configuration.
            CommonAPI commonAPI = new CommonAPI(_fileConfigGst);
            
            // The search path is appended before substitution, so "x/{GSTNumberToBeSearch}" with
            // gstNumber "ABC" becomes "x/ABC".
            string fullUrl =_fileConfigGst.BaseURLFynamics + _fileConfigGst.GSTSearch;
            fullUrl = fullUrl.Replace("{GSTNumberToBeSearch}", gstNumber);


            // The empty model created above is always replaced by GetRequest's return value.
            result = commonAPI.GetRequest<GSTUserModel>(fullUrl, null);
            return result;
        }





    }
    public class GSTUserModel
    {
        public string tradeNam { get; set; }
        public Pradr PRADR { get; set; }
        public Adadr[] adadr { get; set; }
        public string sts { get; set; }
        public string stj { get; set; }
    }

    public class Adadr
    {
        public Address addr { get; set; }
    }

    public class Pradr
    {
        public Address addr { get; set; }
    }

    public class Address
    {
        public string bnm { get; set; }
        public string st { get; set; }
        public string loc { get; set; }
        public string bno { get; set; }
        public string dst { get; set; }
        public string pncd { get; set; }
        public string flno { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string stcd { get; set; }
    }

    public class HSNDetail
    {
        IFileConfigGst _fileConfigGst;
        private IAuthenticationAPIMaster _authenticationAPI;

        public HSNDetail(IFileConfigGst fileConfigGst, IAuthenticationAPIMaster authenticationAPI)
        {
            _fileConfigGst = fileConfigGst;
            _authenticationAPI = authenticationAPI;
        }

        public HSNResponse GetHSNDescription(string hsncode)
        {


            HSNResponse result = null;
            string fullURL = null;
            string desObject = null;
            // The same fixed GSTIN string goes to both the authentication call and the HSN request
            // headers.
            string ADGSTNumber = "00AAAAA0000A0Z0";
            try
            {
                //Authenticate Request : For keeping the token refreshed

                AuthenticationEWayBillModelMaster model = _authenticationAPI.AuthenticateForHSNDetail(_fileConfigGst.EWayBillAuthenticationEmail, _fileConfigGst.UserIdForHSNDetail, _fileConfigGst.PasswordForHSNDetail, ADGSTNumber);
                // A null model skips this branch, so the lookup still runs. A status_cd of "0"
                // stops here without calling the HSN endpoint.
                if (model?.status_cd == "0")
                {
                    result = new HSNResponse();
                    result.Error = model.Error;
                    result.status_cd = "0";
                    // The authentication status_desc is appended after a space to the returned
                    // error message.
                    result.Error.Message = result.Error.Message + " " + model.status_desc;
                    return result;
                }


                //END Authenticate Request



                string baseURL = _fileConfigGst.GetHSNDetail;
                // Placeholders are filled before baseUrl is prepended, so tokens inside baseUrl
                // are left as they are. For example, "x?h={hsncode}{AND}y" with code "1001"
                // becomes "x?h=1001&y".
                baseURL = baseURL.Replace("{EMAIL}", _fileConfigGst.EWayBillAuthenticationEmail) ?? "";
                baseURL = baseURL.Replace("{hsncode}", hsncode) ?? "";
                baseURL = baseURL.Replace("{AND}", "&");
                fullURL = _fileConfigGst.baseUrl + baseURL;

                System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
                // BaseAddress and the GetAsync argument are the same absolute URL.
                httpClient.BaseAddress = new Uri(fullURL);

                MasterCommon masterCommon = new MasterCommon(_fileConfigGst);

                // Add the headers to the HttpClient instance
                masterCommon.AddHeadersForHSNDetail(httpClient, ADGSTNumber);
                // Compute the result from an asynchronous operation without blocking
                System.Net.Http.HttpResponseMessage responseMessage = httpClient.GetAsync(fullURL).Result;


                // Check if the response was successful
                if (responseMessage.IsSuccessStatusCode)
                {

                    // Deserialize the response content to HSNResponse object
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<HSNResponse>(responseMessage.Content.ReadAsStringAsync().Result);


                }
                else
                {

                    // On a non-success status no body is read, so the method returns null after
                    // logging the URL.
                    log.Info("API Path For HSN Detail :  " + fullURL);
                    log.Info("Model " + desObject);
                }

                return result;

            }
            catch (Exception ex)
            {
                // The exception is logged, then rethrown with its original stack trace.
                log.Error($"Error in GetHSNDescription: ", ex);
                throw;
            }

        }

        /// <summary>
        /// One logger is shared by all instances and is named after HSNDetail.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
    /// <summary>
    /// Filled by JsonConvert from the HSN reply, or built by hand with status_cd "0" and the
    /// authentication error.
    /// </summary>
    public class HSNResponse
    {
        public string status_cd { get; set; }
        public string status_desc { get; set; }

        public Models.Error Error { get; set; }
        public object Header { get; set; }
        public HSNDataResponse Data { get; set; }
        
    }

    public class HSNDataResponse
    {
        public string hsnCode { get; set; }
        public string hsnDesc { get; set; }
    }
}
