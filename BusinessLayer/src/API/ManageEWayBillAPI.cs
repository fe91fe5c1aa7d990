/*
 * Sends e-way bill requests to the web API with a per-instance HttpClient. Generation posts a
 * TransactionRequestPost mapped from the invoice head and its body lines. Cancel and print send
 * GET requests whose query string carries the bill number, the head id and the currently selected
 * company id from CommonInfo.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using Common;
using CommonLib;
using EntityLayer;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using UnitOfWorkDemo.Core.Models.EWayBill;
using UnitOfWorkDemo.Core.Models.Transaction;

namespace BusinessLayer.API
{
    public class ManageEWayBillAPI : IManageEWayBillAPI
    {
        private readonly IFileConfig _fileConfig;
        private readonly ICommonFuncDI _commonFunc;
        private readonly HttpClient _httpClient;

        public ManageEWayBillAPI(IFileConfig fileConfig, ICommonFuncDI commonFunc)
        {
            _fileConfig = fileConfig;
            _commonFunc = commonFunc;
            _httpClient = new HttpClient();
        }

        public async Task<EWayBillReturnModel> GenerateEWayBill(TransactionHeadEntity invoiceHead, List<TransactionBodyListEntity> body)
        {
            var transactionPost = GetTransactionRequestPost(invoiceHead, body);
            var apiUrl = _fileConfig.BaseUrlAPI + "EWayBill/GenerateEWayBill";
            // The response body is read as an EWayBillReturnModel whatever the status code.
            var result = await _httpClient.PostAsJsonAsync(apiUrl, transactionPost);
            return await result.Content.ReadFromJsonAsync<EWayBillReturnModel>();
        }

        public async Task<EWayBillReturnModel> CancellEWayBill(string eWayBillNumber, string headId)
        {
            var apiUrl = $"{_fileConfig.BaseUrlAPI}{"EWayBill/CancelEWayBill?eWayBillNumber="}{eWayBillNumber}&headId={headId}&companyId={CommonInfo.SelectedCompanyId}";
            var result = await _httpClient.GetAsync(apiUrl);
            return result.Content.ReadFromJsonAsync<EWayBillReturnModel>().Result;
        }

        public async Task<byte[]> PrintEWayBill(string eWayBillNumber, string headId)
        {
            var apiUrl = $"{_fileConfig.BaseUrlAPI}{"EWayBill/PrintEWayBill?eWayBillNumber="}{eWayBillNumber}&headId={headId}&companyId={CommonInfo.SelectedCompanyId}";
            var result = await _httpClient.GetAsync(apiUrl);
            // Returns the raw response body bytes without checking the status code.
            return await result.Content.ReadAsByteArrayAsync();
        }

        private TransactionRequestPost GetTransactionRequestPost(TransactionHeadEntity invoiceHead, List<TransactionBodyListEntity> body)
        {
            // This sets CompanyId on the caller's invoiceHead itself before mapping, so the change
            // remains after the call.
            invoiceHead.CompanyId = CommonInfo.SelectedCompanyId;
            // Each body line maps its Body and, when ProductCode is not null, each of its codes; a
            // null ProductCode stays null in the post.
            return new TransactionRequestPost()
            {
                Head = _commonFunc.Map<TransactionHeadPost>(invoiceHead),
                Body = body.Select(b => new TransactionBodyListPost
                {
                    Body = _commonFunc.Map<TransactionBodyPost>(b.Body),
                    ProductCode = b.ProductCode?.Select(c => _commonFunc.Map<TransactionProductCodePost>(c)).ToList()
                }).ToList()
            };
        }
    }
}
