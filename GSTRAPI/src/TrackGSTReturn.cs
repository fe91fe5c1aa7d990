/*
 * Fetches the return status for a year. It builds the URL from config and the shared GST number,
 * sends a GET with JSON accept and x-api-version headers, and prints the response content.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using Common;

namespace GSTRAPI
{
    public class TrackGSTReturn
    {
        private IFileConfigGst _fileConfigGst;

        public TrackGSTReturn(IFileConfigGst fileConfigGst)
        {
            _fileConfigGst = fileConfigGst;
        }

        public async Task GetGSTReturnStatus(int year)
        {
            string gstin = CommonInfo.GstNumber;
            string baseUrl = _fileConfigGst.baseUrl;
            var fileReturnUrl = _fileConfigGst.GSTRStatus;

            // No separator is added between baseUrl and GSTRStatus. A null gstin becomes an empty
            // value, and spaces are encoded as %20.
            string url = baseUrl + fileReturnUrl + $"?gstin={Uri.EscapeDataString(gstin ?? string.Empty)}&year={year}";

            var options = new RestClientOptions();
            var client = new RestClient(options);
            var request = new RestRequest(url);
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");
            ResultReturn response = await client.GetAsync(request);
            Console.WriteLine("{0}", response.Content);

        }


    }
}
