/*
 * Sends GSTR-3B requests to endpoints formed by appending a configured path to baseUrl. Upload and
 * file post the summary that IGSTR3BService builds from the month, year and transaction list.
 * Reset and proceed-to-file post only the GSTIN and return period. Each post creates its own
 * RestClient, sets the accept and x-api-version headers, clears ErrorMessages and writes the
 * reply's content to the console without returning it.
 */
using CommonLib;
using EntityLayer;
using GSTRAPI.EWayBill;
using GSTRAPI.GSTR3B.Models;
using GSTRAPI.Models;
using GSTRAPI.Validations;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GSTRAPI.GSTR3B
{
    /// <summary>
    /// GSTR3BAPI
    /// </summary>
    public class GSTR3BAPI : IGSTR3BAPI
    {
        private IFileConfigGst _fileConfigGst;
        private IValidation _validation;
        private IGSTR3BService _gstr3BService;
        /// <summary>
        /// Upload and file record here the period and list they last posted.
        /// </summary>
        private int _selectedMonth;
        private int _selectedYear;
        private List<TransactionHeadListEntity> _list;

        public GSTR3BAPI(IFileConfigGst fileConfigGst, IValidation validation, IGSTR3BService gstr3BService)
        {
            _fileConfigGst = fileConfigGst;
            _validation = validation;
            _gstr3BService = gstr3BService;
        }

        /// <summary>
        /// Replaced with a new empty list at the start of every post.
        /// </summary>
        public List<string> ErrorMessages { get; set; }

        /// <summary>
        /// Differs from FileGSTR3B only in the configured endpoint path.
        /// </summary>
        public async Task UploadGSTR3B(int month, int year, List<TransactionHeadListEntity> lst)
        {
            await PostGSTR3B(_fileConfigGst.baseUrl + _fileConfigGst.UploadGSTR3B, month, year, lst);
        }

        public async Task FileGSTR3B(int month, int year, List<TransactionHeadListEntity> lst)
        {
            await PostGSTR3B(_fileConfigGst.baseUrl + _fileConfigGst.FileGSTR3B, month, year, lst);
        }

        /// <summary>
        /// Differs from ProceedToFileGSTR3B only in the endpoint path.
        /// </summary>
        public async Task ResetGSTR3B(int month, int year)
        {
            await PostPeriod(_fileConfigGst.baseUrl + _fileConfigGst.ResetGSTR3B, month, year);
        }

        public async Task ProceedToFileGSTR3B(int month, int year)
        {
            await PostPeriod(_fileConfigGst.baseUrl + _fileConfigGst.ProceedToFileGSTR3B, month, year);
        }

        /// <summary>
        /// Sends the GSTIN and the period, the body GSTR-1's reset and proceed send.
        /// </summary>
        private async Task PostPeriod(string url, int month, int year)
        {
            // The whole URL becomes the client's base address, so the request resource is empty.
            RestClient client = new RestClient(new RestClientOptions(url));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            ErrorMessages = new List<string>();
            // gstin comes from the static CommonInfo.GstNumber. ret_period pads the month to two
            // digits, so month 4 gives "04" followed by the year's digits.
            request.AddJsonBody(new ResetGSTR1Model
            {
                gstin = Common.CommonInfo.GstNumber,
                ret_period = (month).ToString("00") + year.ToString()
            });

            var response = await client.PostAsync(request);
            Console.WriteLine("{0}", response.Content);
        }

        private async Task PostGSTR3B(string url, int month, int year, List<TransactionHeadListEntity> lst)
        {
            RestClient client = new RestClient(new RestClientOptions(url));
            RestRequest request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            _selectedMonth = month;
            _selectedYear = year;
            _list = lst;
            ErrorMessages = new List<string>();

            // Every figure in the model comes from IGSTR3BService; this class only converts the
            // model and sends it.
            UploadGSTR3BModel model = _gstr3BService.GetUploadGSTR3BModel(month, year, lst);
            // The body sent is the model without its null properties.
            var body = CommonFunc.ConvertToObjectWithoutPropertiesWithNullValues<UploadGSTR3BModel>(model);
            request.AddJsonBody<object>(body);

            // Success and failure replies are both only written to the console.
            var response = await client.PostAsync(request);
            Console.WriteLine("{0}", response.Content);
        }

    }
}
