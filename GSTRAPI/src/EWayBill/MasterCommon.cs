/*
 * Adds the credential headers required by the e-way bill endpoints to an HttpClient. The values
 * are the client id (APIKey), the client secret, a GSTIN, and the machine's public IP address. The
 * public IP is looked up over the network on every call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;

namespace GSTRAPI.EWayBill
{
    public class MasterCommon
    {
        private IFileConfigGst _fileConfigGst;
        public MasterCommon(IFileConfigGst fileConfigGst)
        {
            _fileConfigGst = fileConfigGst;
        }
        /// <summary>
        /// Uses the company GSTIN held in CommonInfo.
        /// </summary>
        public void AddHeaders(HttpClient client)
        {
            var value = GetIPAddress();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ip_address", value);
            client.DefaultRequestHeaders.Add("client_id", _fileConfigGst.APIKey);
            client.DefaultRequestHeaders.Add("client_secret", _fileConfigGst.SecretKey);
            client.DefaultRequestHeaders.Add("gstin", Common.CommonInfo.GstNumber);
        }
        /// <summary>
        /// Same headers as AddHeaders, but the GSTIN comes from the caller, so another party's
        /// number can be sent.
        /// </summary>
        public void AddHeadersForHSNDetail(HttpClient client, string gstNumber)
        {
            var value = GetIPAddress();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("ip_address", value);
            client.DefaultRequestHeaders.Add("client_id", _fileConfigGst.APIKey);
            client.DefaultRequestHeaders.Add("client_secret", _fileConfigGst.SecretKey);
            client.DefaultRequestHeaders.Add("gstin", gstNumber);
        }

        /// <summary>
        /// Downloads the text at the configured PublicIPAddressUrl and returns it unchanged as the
        /// ip_address header value. A failed download throws WebException, which propagates out of
        /// AddHeaders.
        /// </summary>
        private string? GetIPAddress()
        {
            String address = null;
            using (WebClient wc = new WebClient())
            {
                address = wc.DownloadString(_fileConfigGst.PublicIPAddressUrl);
                Console.WriteLine("Public IP Address: " + address);            
            }
            return address;
        }
    }
}
