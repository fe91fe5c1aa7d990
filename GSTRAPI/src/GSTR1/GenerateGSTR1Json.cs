/*
 * Builds the GSTR-1 offline JSON for a return period from a list of sale transactions and writes
 * it to DirectoryPath. Rows are validated first, and each section (B2B, B2CL, B2CS, nil rated,
 * credit or debit notes, HSN, documents issued) is built by the GSTR1 offline JSON service. Some
 * sections are built only for monthly filers or in quarter-end months. Errors accumulate in
 * ErrorMessages and make GenerateReport return false without writing a file. The one exception is
 * B2CL errors, which return at once. An empty transaction list produces a nil return instead.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using GSTRAPI.GSTR1.Models;
using GSTRAPI.Validations;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PagingControlProject;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace GSTRAPI.GSTR1
{
    public class GenerateGSTR1Json
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string _directoryPath;
        private IValidationOfflineJson _validationOfflineJson;
        private IUploadGSTR1Service? _uploadGSTR1Service;
        private IGSTR1OfflineJsonService _GSTR1OfflineJsonService;
        private IManageTransactions _manageTransactions;
        private IManagePartners _managePartner;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Folder for the output file. It must be set before GenerateReport reaches the write,
        /// since Path.Combine throws on a null path.
        /// </summary>
        public string DirectoryPath
        {
            get { return _directoryPath; }
            set { _directoryPath = value; }
        }

        /// <summary>
        /// The offline JSON service is created through ActivatorUtilities, so its constructor
        /// dependencies come from the service provider. If construction throws, the error is only
        /// logged and that field stays null.
        /// </summary>
        public GenerateGSTR1Json(IValidationOfflineJson validation, IUploadGSTR1Service uploadGSTR1Service, IManageTransactions manageTransactions, IManagePartners managePartner, IFileConfigGst fileConfigGst, GSTRAPI.Interface.IAuthenticationAPIMaster authenticationAPI, IServiceProvider serviceProvider)
        {
            try
            {
                _validationOfflineJson = validation;
                _uploadGSTR1Service = uploadGSTR1Service;
                _manageTransactions = manageTransactions;
                _managePartner = managePartner;
                _serviceProvider = serviceProvider;
                _GSTR1OfflineJsonService = ActivatorUtilities.CreateInstance<GSTR1OfflieJsonService>(_serviceProvider);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Replaced with a new list at the start of each GenerateReport. After a false return it
        /// holds every validation message gathered.
        /// </summary>
        public List<string> ErrorMessages { get; set; }
        /// <summary>
        /// Returns true only when the file was written. Messages from the early row validation are
        /// not checked until after all sections are built, so every section still runs and its
        /// errors are added too.
        /// </summary>
        public async Task<bool> GenerateReport(int month, int year, List<TransactionHeadListEntity> lst)
        {
            try
            {
                log.Info("Generate GSTR1 JSON Report Process Started");
                ErrorMessages = new List<string>();
                #region Validation
                SaveGSTR1OfflineJson saveGSTR1 = new SaveGSTR1OfflineJson();
                var result = _validationOfflineJson.Validate(month, year, lst);
                log.Info("GenerateReport 1");
                if (result.Count > 0)
                {
                    ErrorMessages.AddRange(result);
                }
                #endregion
                // No transactions means a nil return for the period, built entirely by the
                // service.
                if (lst.Count == 0)
                {
                    saveGSTR1 = _GSTR1OfflineJsonService.NillReturn(month, year);
                }
                else
                {
                    log.Info("GenerateReport 2");
                    saveGSTR1.gstin = Common.CommonInfo.GstNumber;
                    // The period is the two-digit month followed by the year digits, e.g. month 3
                    // gives "03" and then the year.
                    saveGSTR1.fp = month.ToString("00") + year.ToString();
                    saveGSTR1.version = "GST.3.2.3";
                    saveGSTR1.hash = "hash";

                    List<B2BInvoiceOfflineJson> b2bInvoiceOfflineJsons = _GSTR1OfflineJsonService.GetB2BInvoices(lst, TransactionType.Sale).ToList();
                    // Empty sections stay null and are dropped by the serializer settings below,
                    // so they do not appear in the JSON.
                    if (b2bInvoiceOfflineJsons.Count > 0)
                    {
                        saveGSTR1.b2b = b2bInvoiceOfflineJsons;
                    }
                    // B2B validation runs even when no B2B invoices exist.
                    var b2blValidate = _validationOfflineJson.ValidationRuleForB2B(month, year, b2bInvoiceOfflineJsons);
                    if (b2blValidate.Count > 0)
                    {
                        ErrorMessages.AddRange(b2blValidate);
                    }

                    log.Info("GenerateReport 3");

                    var b2cInvoiceOfflineJsons = _GSTR1OfflineJsonService.GetB2CLInvoices(lst);
                    if (b2cInvoiceOfflineJsons.Count() > 0)
                    {
                        saveGSTR1.b2cl = b2cInvoiceOfflineJsons;
                    }
                    log.Info("GenerateReport 3A");
                    var b2clValidate = _validationOfflineJson.ValidationRuleForB2CL(month, year, b2cInvoiceOfflineJsons.ToList());
                    if (b2clValidate.Count > 0)
                    {
                        ErrorMessages.AddRange(b2clValidate);
                        // B2CL failures stop the report immediately, before B2CS, notes, HSN and
                        // documents are built.
                        return false;
                    }
                    log.Info("GenerateReport 4");
                    // B2CS and nil-rated sections are built only for monthly filers or in months
                    // 3, 6, 9 and 12.
                    if (IsMonthly() || DoCreateHSNSummary(month))
                    {
                        var b2csInvoiceOfflineJsons = _GSTR1OfflineJsonService.GetB2CSInvoicesForOfflineJson(lst).ToList();
                        if (b2csInvoiceOfflineJsons.Count > 0)
                        {
                            saveGSTR1.b2cs = b2csInvoiceOfflineJsons;
                        }
                        var nilRated = _GSTR1OfflineJsonService.GetNilRatedInvoice(lst, TransactionType.Sale);
                        // The nil section is kept only when at least one entry has a positive
                        // nil_amt.
                        if (nilRated.inv.Any(x => x.nil_amt > 0))
                        {
                            saveGSTR1.nil = nilRated;
                        }
                    }

                    // Credit and debit notes use only transactions whose date month equals the
                    // return month. The year is not compared.
                    List<TransactionHeadListEntity> monthTransactions = lst.Where(x => x.Head.Date.Month == month).ToList();

                    var cdnrDetail = _GSTR1OfflineJsonService.GetCDNR(monthTransactions).ToArray();
                    if (cdnrDetail.Length > 0)
                    {
                        saveGSTR1.cdnr = cdnrDetail;
                    }
                    if (IsMonthly() || DoCreateHSNSummary(month))
                    {
                        var cdnurDetail = _GSTR1OfflineJsonService.GetCDNUR(monthTransactions).ToArray();
                        if (cdnurDetail.Length > 0)
                        {
                            saveGSTR1.cdnur = cdnurDetail;
                        }
                    }
                    log.Info("GenerateReport 4A");
                    if (IsMonthly() || DoCreateHSNSummary(month))
                    {
                        // A quarterly filer in a quarter-end month reloads every sale from the
                        // quarter, replacing lst. This makes HSN and documents issued cover three
                        // months rather than only the rows passed in.
                        if (!IsMonthly())
                        {
                            lst = await _manageTransactions.ListHead<DateTime>(0, int.MaxValue, GetSortData(month, year), TransactionType.Sale);
                        }
                        saveGSTR1.hsn = _GSTR1OfflineJsonService.GetHSNData(lst);
                        // The service records HSN problems in its own list, which is merged here.
                        ErrorMessages.AddRange(_GSTR1OfflineJsonService.ErrorMessages);
                        saveGSTR1.doc_issue = _GSTR1OfflineJsonService.GetDocuIssue(lst);
                    }
                    log.Info("GenerateReport 6");
                }
                log.Info("GenerateReport 6 a");
                if (ErrorMessages.Count > 0)
                {
                    return false;
                }
                log.Info("GenerateReport 7n");
                // Null properties are omitted from the output.
                string json = JsonConvert.SerializeObject(saveGSTR1, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Newtonsoft.Json.Formatting.Indented });
                log.Info("GenerateReport 8");
                // Runs a final validation over the serialized JSON text itself.
                var errorMesages = _validationOfflineJson.ValidationRuleForJson(json);
                log.Info("GenerateReport 9");
                ErrorMessages.AddRange(errorMesages);

                if (ErrorMessages.Count > 0)
                {
                    return false;
                }
                log.Info("GenerateReport 10");
                // The month is not padded here, e.g. month 3 writes GSTR1_3_ followed by the year
                // and .json.
                File.WriteAllText(Path.Combine(_directoryPath, "GSTR1_" + month.ToString() + "_" + year.ToString() + ".json"), json);

                log.Info("GenerateReport 11");
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " " + ex.StackTrace);
                // Logs the message and stack trace, then rethrows.
                throw;
            }
        }
        /// <summary>
        /// Covers the first day of month minus two through the last day of month. For example,
        /// month 6 gives 1 June minus two months, so from the first of month 4 to the end of month
        /// 6. It is only reached for quarter-end months (3, 6, 9, 12), so month minus two is at
        /// least 1. Rows are sorted by Date descending, for the selected company, in all statuses.
        /// </summary>
        private SortData GetSortData(int month, int year)
        {
            return new SortData("Date", System.ComponentModel.ListSortDirection.Descending, "")
            {
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                FromDate = CommonFunc.GetDateTime1201AMForCurrentTime(new DateTime(year, month - 2, 1)),
                ToDate = CommonFunc.GetDateTime1159PMForCurrentTime(new DateTime(year, month, DateTime.DaysInMonth(year, month))),
                TransactionStatus = TransactionStatus.All
            };
        }
        /// <summary>
        /// True only for the quarter-end months 3, 6, 9 and 12.
        /// </summary>
        private bool DoCreateHSNSummary(int month)
        {
            switch(month)
            {
                case 6:
                case 9:
                case 12:
                case 3:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A GSTReturnFrequency of "1" means monthly. Any other value is treated as quarterly.
        /// </summary>
        private static bool IsMonthly()
        {
            return Common.CommonInfo.GSTReturnFrequency == "1";
        }

        /// <summary>
        /// Builds B2B invoices with a new UploadGSTR1Service created from the transaction manager,
        /// not with the injected one.
        /// </summary>
        private List<B2BInvoice> GetB2BIvoiceList(List<TransactionHeadListEntity> transactionHeadListEntity)
        {
            UploadGSTR1Service uploadGSTR1Service = new UploadGSTR1Service(_manageTransactions);
            return uploadGSTR1Service.GetB2BInvoices(transactionHeadListEntity).ToList();
        }
    }
}
