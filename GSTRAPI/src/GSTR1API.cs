/*
 * Sends GSTR-1 data to a remote GST service over HTTP with RestSharp, with one public method for
 * each step: save the invoice sections, file the summary, proceed to file, and reset. Each method
 * builds a client from the configured base URL plus its own endpoint, sets the same accept and
 * version headers, posts a JSON body and writes the response content to the console. Upload turns
 * transactions into b2b, b2cl and b2cs sections through the upload service and runs validation
 * rules, collecting messages in ErrorMessages. Filing hands the building of the summary to the
 * file service.
 */
using CommonLib;
using EntityLayer;
using Newtonsoft.Json;
using PagingControlProject;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;


namespace GSTRAPI
{
    using Interface;
    using Nill;
    using Validations;

    public class GSTR1API : IGSTR1API
    {
        IUploadGSTR1Service _uploadGSTR1Service;
        IFileGSTR1Service _fileGSTRService;
        private IFileConfigGst _fileConfigGst;
        IValidation _validation;
        /// <summary>
        /// Default sort of transaction lists by Date, newest first, exposed read-only through
        /// Filter.
        /// </summary>
        object filter = new SortData("Date", ListSortDirection.Descending);
        /// <summary>
        /// Leaves all four dependencies null, so the upload, file, proceed and reset calls need the
        /// other constructor.
        /// </summary>
        public GSTR1API()
        {

        }
        public GSTR1API(IFileConfigGst fileConfigGst, IValidation validation, IUploadGSTR1Service uploadGSTR1Service, IFileGSTR1Service fileGSTRService)
        {
            _fileConfigGst = fileConfigGst;
            _validation = validation;
            _fileGSTRService = fileGSTRService;
            _uploadGSTR1Service = uploadGSTR1Service;
        }
        /// <summary>
        /// Null until the first call, then replaced with a new empty list at the start of every
        /// public call, so it holds only the messages from the latest one.
        /// </summary>
        public List<string> ErrorMessages { get; set; }
        public async Task UploadGSTR1(int month, int year, List<TransactionHeadListEntity> lst)
        {
            var client = new RestClient(new RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.UploadGSTR1));
            var request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            ErrorMessages = new List<string>();
            SaveGSTR1 section = new SaveGSTR1();

            // General validation messages are only recorded; they do not stop the upload.
            var validationList = _validation.Validate(month, year, lst);

            if (validationList.Count > 0)
            {
                ErrorMessages.AddRange(validationList);
            }

            ResultReturn result = null;
            // With no transactions, the upload service supplies a nil return for the period in
            // place of invoice sections.
            if (lst.Count == 0)
            {
                section = _uploadGSTR1Service.NillReturn(month, year);
            }
            else
            {
                section.gstin = Common.CommonInfo.GstNumber;
                section.fp = month.ToString("00") + year.ToString();
                var lstb2b = _uploadGSTR1Service.GetB2BInvoices(lst).ToList();
                section.b2b = lstb2b;
                // B2B rule failures are recorded, but the upload still goes on.
                var validation = _validation.ValidationRuleForB2B(month, year, lstb2b);
                if (validation.Count > 0)
                {
                    ErrorMessages.AddRange(validation);
                }

                var lstb2CL = _uploadGSTR1Service.GetB2CLInvoices(lst);
                section.b2cl = lstb2CL;
                var validationB2CL = _validation.ValidationRuleForB2CL(month, year, lstb2CL.ToList());
                // A B2CL rule failure returns before b2cs is built and before anything is posted,
                // so nothing reaches the service.
                if (validationB2CL.Count > 0)
                {
                    ErrorMessages.AddRange(validationB2CL);
                    return;
                }
                section.b2cs = _uploadGSTR1Service.GetB2CSInvoices(lst).ToList();
            }

            var obj = CommonFunc.ConvertToObjectWithoutPropertiesWithNullValues(section);
            request.AddJsonBody(obj);

            // The response is only written to the console; neither its status nor its content is
            // returned to the caller.
            result = await client.PostAsync(request);
            Console.WriteLine("{0}", result.Content);
        }

        public async Task FileGSTR1(int month, int year, List<TransactionHeadListEntity> lst)
        {
            var client = new RestClient(new RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.FileGSTR1));
            var request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            ErrorMessages = new List<string>();

            // The summary is computed from the same transaction list that upload would split into
            // sections.
            FileGSTR1Model section = _fileGSTRService.GetFileGSTR1(month, year, lst);

            var obj = CommonFunc.ConvertToObjectWithoutPropertiesWithNullValues(section);

            request.AddJsonBody(obj);

            var result = await client.PostAsync(request);
            Console.WriteLine("{0}", result.Content);
        }
        public async Task ProceedToGSTR1(int month, int year)
        {
            var client = new RestClient(new RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.ProceedToFileGSTR1));
            var request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            ErrorMessages = new List<string>();

            // Proceeding to file sends only the GST number and the period, in the same two-digit
            // month and year format used by upload.
            ProceedToFileGSTR1Model model = new ProceedToFileGSTR1Model
            {
                gstin = Common.CommonInfo.GstNumber,
                ret_period = (month).ToString("00") + year.ToString()
            };

            request.AddJsonBody(model);

            var result = await client.PostAsync(request);
            Console.WriteLine("{0}", result.Content);
        }
        public async Task ResetGSTR1(int month, int year)
        {
            var client = new RestClient(new RestClientOptions(_fileConfigGst.baseUrl + _fileConfigGst.ResetGSTR1));
            var request = new RestRequest("");
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-version", "1.0");

            ErrorMessages = new List<string>();

            // Reset sends only the GST number and the period, like proceeding to file.
            ResetGSTR1Model model = new ResetGSTR1Model
            {
                gstin = Common.CommonInfo.GstNumber,
                ret_period = (month).ToString("00") + year.ToString()
            };

            request.AddJsonBody(model);

            var result = await client.PostAsync(request);
            Console.WriteLine("{0}", result.Content);
        }
        /// <summary>
        /// Produces a single NilSupply holding one zero-amount NilInvoice for each string that
        /// CommonFunc.GetEnumValues returns for SupplyType, in that order.
        /// </summary>
        private static List<NilSupply> GetNilSupplies()
        {
            List<NilSupply> nilSupplies = new List<NilSupply>();
            List<NilInvoice> nilInvoices = new List<NilInvoice>();
            foreach (string item in CommonFunc.GetEnumValues(typeof(SupplyType)))
            {
                var inv = GetNilInvoice(item);
                nilInvoices.Add(inv);
            }
            nilSupplies.Add(new NilSupply
            {
                NilInvoices = nilInvoices
            });
            return nilSupplies;
        }

        /// <summary>
        /// Every amount is zero; only the supply type differs between the invoices.
        /// </summary>
        private static NilInvoice GetNilInvoice(string supplyType)
        {
            return new NilInvoice
            {
                expt_amt = decimal.Zero,
                ngsup_amt = decimal.Zero,
                nil_amt = decimal.Zero,
                sply_ty = supplyType
            };
        }

        public object Filter { get => filter; }
    }
}
