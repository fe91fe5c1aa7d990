/*
 * Obtains E-Way Bill authentication through blocking HTTP GETs and throttles the calls with
 * timestamp files, so the server is reached only when the last success is more than 359 minutes
 * old. Authenticate uses the configured email and the GSP credentials from CommonInfo.
 * AuthenticateForHSNDetail takes the credentials and the GSTIN as arguments and keeps its own
 * file. On status_cd "1" each method writes the current time to its file and stores that file's
 * path in an instance field, and the throttle check reads that field. Null is returned when a call
 * is skipped, fails, or yields no model.
 */
using Common;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace GSTRAPI
{
    public class AuthenticationAPIMaster : IAuthenticationAPIMaster
    {
        private CommonLib.IFileConfig _fileConfig;
        private IFileConfigGst _fileConfigGst;
        /// <summary>
        /// Null until a successful Authenticate stores the LastCall.txt path here, and the check
        /// treats null as no file.
        /// </summary>
        string lastCallFilePath;
        /// <summary>
        /// Null until a successful AuthenticateForHSNDetail stores its timestamp path here.
        /// </summary>
        string lastCallFilePathForHSNDetail;
        /// <summary>
        /// Minute precision: seconds are dropped when the time is written, and the same format must
        /// parse it back.
        /// </summary>
        private string LAST_CALL_DATE_TIME_FORMAT = $"{CommonLib.Constant.DATE_FORMAT} HH:mm";

        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Constructor

        public AuthenticationAPIMaster(IFileConfigGst fileConfigGst, CommonLib.IFileConfig fileConfig)
        {
            this._fileConfigGst = fileConfigGst;
            this._fileConfig = fileConfig;
        } //AuthenticationAPIMaster

        #endregion Constructor

        public AuthenticationEWayBillModelMaster Authenticate()
        {
            AuthenticationEWayBillModelMaster response = null;
            try
            {
                // A skipped call returns null, the same value a failed call gives, so the result
                // alone cannot tell the two apart.
                if (!IsAuthenticateCallRequired())
                {
                    return response;
                }

                string apiUrl = _fileConfigGst.baseUrl + _fileConfigGst.Authentication;
                // Null values become empty strings because Uri.EscapeDataString throws on null.
                // Escaping keeps characters such as '&' or '=' in a password from splitting the
                // query.
                string fields = $"email={Uri.EscapeDataString(_fileConfigGst.EWayBillAuthenticationEmail ?? string.Empty)}" +
                $"&username={Uri.EscapeDataString(CommonInfo.GSPUserNameForEWayBill ?? string.Empty)}" +
                $"&password={Uri.EscapeDataString(CommonInfo.GSPPasswordForEWayBill ?? string.Empty)}";

                // Appended with no '?' or '&', so the configured Authentication path must already
                // end with the needed separator.
                apiUrl = apiUrl + fields;

                // Limits the connection to TLS 1.2 or 1.3.
                var handler = new HttpClientHandler
                {
                    SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13
                };
                
                var client = new HttpClient(handler);
                client.BaseAddress = new Uri(apiUrl);

                EWayBill.MasterCommon masterCommon = new EWayBill.MasterCommon(_fileConfigGst);
                masterCommon.AddHeaders(client);

                // .Result blocks the calling thread until the reply arrives, and failures surface
                // wrapped in AggregateException.
                HttpResponseMessage responseMessage = client.GetAsync(apiUrl).Result;

                if (responseMessage.IsSuccessStatusCode)
                {
                    var result = responseMessage.Content.ReadAsStringAsync().Result;

                    response = JsonConvert.DeserializeObject<AuthenticationEWayBillModelMaster>(result);
                }
                else
                {
                    // Only the endpoint is logged, not the query that carries the credentials, and
                    // response stays null.
                    log.Info("EWay API For Authentication : " + _fileConfigGst.baseUrl + _fileConfigGst.Authentication);
                }

                // Only status_cd "1" refreshes the timestamp, so an HTTP success with another code
                // leaves the next call unthrottled.
                if (response != null && response.status_cd == "1")
                {
                    // Storing the path in the field is what lets later checks on this instance
                    // find the file.
                    lastCallFilePath = _fileConfig.SystemFilePath + "//LastCall.txt";
                    System.IO.File.WriteAllText(lastCallFilePath, DateTime.Now.ToString(LAST_CALL_DATE_TIME_FORMAT));
                }

                return response;
            }
            catch (Exception)
            {
                throw;
            }
        } //Authenticate

        public AuthenticationEWayBillModelMaster AuthenticateForHSNDetail(string email, string userName, string passwword, string gstNumber)
        {
            AuthenticationEWayBillModelMaster response = null;
            try
            {
                // The field is null until this instance's first success, so the first attempt
                // always reaches the server.
                if (!IsAuthenticateCallRequiredForHSN(lastCallFilePathForHSNDetail))
                {
                    return response;
                }

                string apiUrl = _fileConfigGst.baseUrl + _fileConfigGst.Authentication;
                string fields = $"email={Uri.EscapeDataString(email ?? string.Empty)}" +
                $"&username={Uri.EscapeDataString(userName ?? string.Empty)}" +
                $"&password={Uri.EscapeDataString(passwword ?? string.Empty)}";

                apiUrl = apiUrl + fields;

                var handler = new HttpClientHandler
                {
                    SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13
                };             

                var client = new HttpClient(handler);
                client.BaseAddress = new Uri(apiUrl);

                EWayBill.MasterCommon masterCommon = new EWayBill.MasterCommon(_fileConfigGst);
                // Uses the GSTIN-specific header set instead of AddHeaders.
                masterCommon.AddHeadersForHSNDetail(client, gstNumber);

                HttpResponseMessage responseMessage = client.GetAsync(apiUrl).Result;

                if (responseMessage.IsSuccessStatusCode)
                {
                    var result = responseMessage.Content.ReadAsStringAsync().Result;

                    response = JsonConvert.DeserializeObject<AuthenticationEWayBillModelMaster>(result);
                }
                else
                {
                    log.Info("EWay API For Authentication : " + _fileConfigGst.baseUrl + _fileConfigGst.Authentication);
                }

                if (response != null && response.status_cd == "1")
                {
                    // Separate file, so HSN authentication and the main authentication are
                    // throttled independently.
                    lastCallFilePathForHSNDetail = _fileConfig.SystemFilePath + "//LastCallForHSNDetail.txt";
                    System.IO.File.WriteAllText(lastCallFilePathForHSNDetail, DateTime.Now.ToString(LAST_CALL_DATE_TIME_FORMAT));
                }

                return response;
            }
            catch (Exception)
            {
                throw;
            }
        } //AuthenticateForHSNDetail

        private bool IsAuthenticateCallRequired()
        {
            // File.Exists returns false for a null path, so an unrecorded success also counts as a
            // missing file.
            if (!System.IO.File.Exists(lastCallFilePath))
            {
                return true;
            }

            DateTime lastCall;
            // The parse result is not checked; unreadable text leaves lastCall at
            // DateTime.MinValue, the gap below becomes huge, and a call is required.
            DateTime.TryParseExact(System.IO.File.ReadAllText(lastCallFilePath),
                LAST_CALL_DATE_TIME_FORMAT,
                System.Globalization.CultureInfo.InvariantCulture, 
                System.Globalization.DateTimeStyles.None,
                out lastCall);

            // Example: stored "10:00" and now 15:59:00 gives exactly 359 minutes, so no call is
            // made; at 15:59:30 the gap is 359.5 and a call is made.
            if ((DateTime.Now - lastCall).TotalMinutes > 359) 
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as IsAuthenticateCallRequired, applied to the file path that is passed in.
        /// </summary>
        private bool IsAuthenticateCallRequiredForHSN(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return true;
            }

            DateTime lastCall;

            DateTime.TryParseExact(System.IO.File.ReadAllText(filePath),
                LAST_CALL_DATE_TIME_FORMAT,               
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out lastCall);

            if ((DateTime.Now - lastCall).TotalMinutes > 359)
            {
                return true;
            }

            return false;
        }

        public async Task GenerateOTP()
        {
            string aspId = CommonInfo.GstNumber;

            RestSharp.RestClient client = new RestSharp.RestClient(new RestSharp.RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.GenerateOTP));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");            
            // The result is dropped, and an error status does not throw.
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
    } //AuthenticationAPIMaster
}
