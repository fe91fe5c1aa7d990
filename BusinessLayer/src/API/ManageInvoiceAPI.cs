/*
 * Uploads a PDF invoice to the API's invoice/ocrMistral endpoint as multipart form data, together
 * with the transaction type, company id and client id, and returns the parsed transaction head and
 * body. Any failure, from a missing file to a non-success status or unreadable JSON, is logged and
 * turns into a null result.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using EntityLayer;
using log4net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using UnitOfWorkDemo.Core.Models.Transaction;

namespace BusinessLayer.API
{
    public class ManageInvoiceAPI : IManageInvoiceAPI
    {
        private IFileConfig _fileConfig;
        private ICommonFuncDI _commonFuncDI;
        public ManageInvoiceAPI(IFileConfig fileConfig, ICommonFuncDI commonFuncDI)
        {
            _fileConfig = fileConfig;
            _commonFuncDI = commonFuncDI;
        }

        /// <summary>
        /// Creates and disposes its own HttpClient on every call; the file stream stays open until
        /// the upload finishes.
        /// </summary>
        public async Task<TransactionHeadNBodyReturnDTONew?> ParseInvoice(string pdfFilePath, TransactionType transactionType, string companyId, Guid clientId)
        {
            try
            {
                log.Info("New Transaction");
                string ApiPath = "invoice/ocrMistral";
                string apiUrl = _fileConfig.BaseUrlAPI + ApiPath;
                using (HttpClient httpClient = new())
                {
                    httpClient.BaseAddress = new Uri(apiUrl);
                    using (var form = new MultipartFormDataContent())
                    {
                        using (var fileStream = File.OpenRead(pdfFilePath))
                        {
                            using (var fileContent = new StreamContent(fileStream))
                            {
                                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                                // The file goes in the "file" field under its bare file name; the
                                // other three values are sent as plain text fields.
                                form.Add(fileContent, "file", Path.GetFileName(pdfFilePath));
                                form.Add(new StringContent(transactionType.ToString()), "transactionType");
                                form.Add(new StringContent(companyId), "companyId");
                                form.Add(new StringContent(clientId.ToString()), "clientId");

                                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, form);
                                // A non-success status throws here, so the catch below logs it and
                                // returns null.
                                response.EnsureSuccessStatusCode();
                                if (response.IsSuccessStatusCode)
                                {
                                    var item = response.Content.ReadFromJsonAsync<TransactionHeadNBodyReturnDTONew>().Result;
                                    return item;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                log.Error("Error in ParseInvoice" + ex.Message);
                return null;
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
