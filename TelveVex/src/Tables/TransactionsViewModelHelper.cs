/*
 * Builds report files for a list of transaction heads. For sales it writes GSTR-1 and GSTR-3B JSON
 * plus five comma-built B2B/B2C sheets, all in one folder that it then zips. Expenses get a single
 * CSV and every other type gets a single XLSX. DownloadReport is the entry point and reads the
 * flags stored by SetReportSelection, so that call must come first. The sale sheets load each
 * invoice's line items through _manageTransactions.ListBody and split invoices into B2B and B2C by
 * the GST or Adhaar numbers on the partner or head. Each sheet is first tried as XLSX through
 * WriteInExcel and falls back to a plain CSV at the path from GetFilePathFor.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.GSTR1;
using GSTRAPI.Interface;
using GSTRAPI.Validations;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using WriteExcel;
using TelveVex.Tables.Interfaces;
using static CommonLib.CommonFunc;
using QuaraLix;
using Aldavel.GenerateHtml;
using Common;

namespace TelveVex.Tables
{
    /// <summary>
    /// Keeps the report flags and pricing defaults as instance state, so the values given to
    /// SetReportSelection and the property setters apply to every later DownloadReport call on the
    /// same instance.
    /// </summary>
    public class TransactionsViewModelHelper : ITransactionsViewModelHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private CommonLib.ICommonFuncDI _commonFuncDI;
        private CommonLib.IFileConfig _fileConfig;
        private GSTRAPI.Validations.IValidation _validation;
        private IValidationOfflineJson _validationOfflineJson;
        private IUploadGSTR1Service _uploadGSTR1Service;
        private IManageTransactions _manageTransactions;
        private IManagePartners _managePartner;
        private GSTRAPI.IFileConfigGst _fileConfigGst;
        private GSTRAPI.Interface.IAuthenticationAPIMaster _authenticationAPI;
        /// <summary>
        /// Used only to build GenerateGSTR1Json through ActivatorUtilities, so that class's
        /// constructor dependencies are resolved from the container.
        /// </summary>
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// When true, GetQuantity prices Tally rows by the line's weight instead of its quantity.
        /// </summary>
        public bool UseWeightForMultiplication { get; private set; }

        public TransactionsViewModelHelper(CommonLib.ICommonFuncDI commonFuncDI
            , CommonLib.IFileConfig fileConfig
            , GSTRAPI.Validations.IValidation validation
            , IUploadGSTR1Service uploadGSTR1Service
            , IValidationOfflineJson validationOfflineJson
            , IManageTransactions manageTransactions
            , IManagePartners managePartner
            , IFileConfigGst fileConfigGst
            , GSTRAPI.Interface.IAuthenticationAPIMaster authenticationAPI
            , IServiceProvider serviceProvider)
        {
            _commonFuncDI = commonFuncDI;
            _fileConfig = fileConfig;
            _validation = validation;
            _validationOfflineJson = validationOfflineJson;
            _manageTransactions = manageTransactions;
            _managePartner = managePartner;
            _uploadGSTR1Service = uploadGSTR1Service;
            _authenticationAPI = authenticationAPI;
            _fileConfigGst = fileConfigGst;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns a Result whose text is either joined error messages (success false) or a path
        /// (success true). For sales, GSTR-1 errors take priority, then the zipped sheet folder,
        /// then the JSON path. Month and year are used only on the sale path. With all three flags
        /// false, every transaction type returns success with an empty path.
        /// </summary>
        public async Task<Result> DownloadReport(object parameter,
            List<TransactionHeadListEntity> list,
            CommonLib.TransactionType transactionType,
            int month,
            int year)
        {
            bool success = true;
            string error = "";
            string result = "";
            if (transactionType == CommonLib.TransactionType.Sale)
            {
                // Example with only _jsonReport set: GSTR-1 runs, GSTR-3B runs if no errors came
                // back, result stays empty, and the JSON path is returned below.
                if (_allReports || _jsonReport)
                {           
                    // A null list from the generator counts as neither success nor failure:
                    // GSTR-3B is skipped and success stays true.
                    var gstr1ErrorMessages = await DownloadGSTR1(parameter, list, transactionType, month, year);
                    // GSTR-3B is produced only when GSTR-1 returned an empty error list.
                    if (gstr1ErrorMessages != null && gstr1ErrorMessages.Count == 0)
                    {
                        DownloadGSTR3(parameter, list, transactionType, month, year);
                    }

                    // The error messages are joined one per line into the failed Result's text.
                    if ((gstr1ErrorMessages != null && gstr1ErrorMessages.Count > 0))
                    {
                        error = string.Join(Environment.NewLine, gstr1ErrorMessages);
                        success = false;
                    }
                }

                // The sheets are still written after a GSTR-1 failure, but the failure Result
                // below is returned instead of their folder.
                if (_allReports || _excelReport)
                {
                    result = DownloadReportSale(parameter, list, transactionType);
                }

                    
                if (!success)
                {
                    return new Result(false, error, null);
                }
                // DownloadReportSale returns "" after any exception, so a failed sheet run with
                // JSON selected still ends as success with the JSON path.
                if (!string.IsNullOrEmpty(result))
                {
                    return new Result(true, result, null);
                }
                
                if (_allReports || _jsonReport)
                {
                    // This is the same .json path DownloadGSTR3 hands to GenerateGSTR3B, provided
                    // CommonInfo.TimePostFix yields the same value on each call.
                    string path = GetFilePathFor("JSON", transactionType);
                    return new Result(true, Path.ChangeExtension(path, ".json"), null);
                }
                else
                {
                    return new Result(true, "", null);
                }
                
            }

            else if (transactionType == CommonLib.TransactionType.Expense)
            {
                // An expense report that failed comes back as "" with success still true.
                if (_allReports || _excelReport)
                {
                    result = DownloadReportExpense(parameter, list, transactionType);
                    return new Result(true, result, null);
                }
                else
                {
                    return new Result(true, "", null);
                }

               
            }
            else
            {
                // Every type other than Sale and Expense is reported as a purchase sheet.
                if (_allReports || _excelReport)
                {
                    result = DownloadReportPurchase(parameter, list, transactionType);
                    return new Result(true, result, null);
                }
                else
                {
                    return new Result(true, "", null);
                }

                
            }
        }

        /// <summary>
        /// Returns the GSTR-1 error list, where an empty list means success. The whole batch is
        /// rejected if any invoice is not marked for GST; receipts A1 and A7 would give "These are
        /// some non gst invoices-&gt;A1,A7". Otherwise the generator writes into the sale report
        /// folder and its own ErrorMessages list is returned.
        /// </summary>
        private async Task<List<string>> DownloadGSTR1(object parameter, List<TransactionHeadListEntity> list, CommonLib.TransactionType transactionType, int month, int year)
        {
            List<string> ErrorMessages = null;
            try
            {
                ErrorMessages = new List<string>();
                log.Info("Inside DownloadGSTR1 1");
                
                // Only the directory of this path is used. Calling GetFilePathFor also creates
                // that folder before the generator writes to it.
                string jsonFilePath = GetFilePathFor("JSON", transactionType);
                jsonFilePath = Path.ChangeExtension(jsonFilePath, ".json");
                log.Info("Inside DownloadGSTR1 2");
                // This is a deferred query; it is evaluated once for Count and again for the
                // receipt numbers.
                var notMarkForGSTInvoice = list.Where(x => !x.Head.MarkForGST);
                if (notMarkForGSTInvoice.Count() > 0)
                {
                    ErrorMessages.Add($"These are some non gst invoices->{string.Join(',', notMarkForGSTInvoice.Select(x => x.Head.ReceiptNumber).ToArray())}");
                    return ErrorMessages;
                }

                // ActivatorUtilities fills the generator's constructor parameters from
                // _serviceProvider, so a new instance is created on each download.
                GenerateGSTR1Json generateGSTR1Json = ActivatorUtilities.CreateInstance<GenerateGSTR1Json>(_serviceProvider);
                generateGSTR1Json.DirectoryPath = Path.GetDirectoryName(jsonFilePath);

                await generateGSTR1Json.GenerateReport(month, year, list);

                log.Info("Inside DownloadGSTR1 3");
                // The local list is replaced by the generator's list, which is what DownloadReport
                // tests for null and emptiness.
                ErrorMessages = generateGSTR1Json.ErrorMessages;


                return ErrorMessages;
            }
            catch (Exception ex)
            {
                // Connection failures are matched by message text and reported as an offline
                // error. Every other exception is returned as its message.
                if (ex.Message.Contains("SSL") || ex.Message.Contains("No such host is known"))
                {
                    ErrorMessages.Add($"{ex.Message} : Internet is not connected.");
                    log.Error(ex.Message + "--StackTrace--" + ex.StackTrace);
                    return ErrorMessages;
                }
                else
                {
                    ErrorMessages.Add(ex.Message);
                    return ErrorMessages;
                }
            }


        }

        /// <summary>
        /// Writes GSTR-3B next to the GSTR-1 output using the shared .json path. Exceptions are
        /// logged and swallowed, so GSTR-3B never changes the Result of DownloadReport.
        /// </summary>
        private void DownloadGSTR3(object parameter, List<TransactionHeadListEntity> list, CommonLib.TransactionType transactionType, int month, int year)
        {
            try
            {
                string jsonFilePath = GetFilePathFor("JSON", transactionType);
                jsonFilePath = Path.ChangeExtension(jsonFilePath, ".json");
                GenerateGSTR3B generateGstr3B = new GenerateGSTR3B();
                generateGstr3B.DownloadGSTR3B(parameter, list, transactionType, month, year, jsonFilePath);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }
    
        /// <summary>
        /// Writes one CSV row per entry with a running serial starting at 1. The file goes straight
        /// into the report folder root rather than the per-type subfolder. Returns its path, or ""
        /// after logging any exception.
        /// </summary>
        private string DownloadReportExpense(object parameter, List<TransactionHeadListEntity> list, CommonLib.TransactionType transactionType)
        {
            try
            {
                StringBuilder headerRow = new StringBuilder();
                headerRow.Append("Sr.,");
                headerRow.Append("Date,");
                headerRow.Append("Challan Number,");
                headerRow.Append("Description,");
                headerRow.Append("Amount,");
                headerRow.Append("PaidTo,");
                headerRow.Append("PaidBy,");
                headerRow.Append("Remark");
                StringBuilder bodyRows = new StringBuilder();
                // The header has no trailing newline, so this leading newline ends the header line
                // before the first row.
                bodyRows.AppendLine();
                int count = 1;
                foreach (TransactionHeadListEntity item in list.ToList())
                {
                    StringBuilder bodyRow = new StringBuilder();
                    bodyRow.Append(count++);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.Date);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.ReferenceReceiptNumber);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.ProductName);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.TotalPrice);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.PaidTo);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.PaidBy);
                    bodyRow.Append(",");
                    bodyRow.Append(item.Head.Description);

                    bodyRows.AppendLine(bodyRow.ToString());
                }

                if (!Directory.Exists(CommonInfo.ReportFolderPath))
                {
                    Directory.CreateDirectory(CommonInfo.ReportFolderPath);
                }

                // The name is the enum name plus "_Report" and the time postfix, for example
                // Expense_Report followed by the postfix and ".csv".
                string filename = transactionType.ToString() + "_Report" + CommonInfo.TimePostFix + ".csv";
                string filePath = Path.Combine(CommonInfo.ReportFolderPath, filename);
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
                return filePath;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModelHelper-DownloadReport", ex);
                return "";
            }
        }

        /// <summary>
        /// Builds rows with Constant.SEPRATOR between cells and writes them directly as XLSX, with
        /// no CSV fallback. Returns the file path, or "" after logging an exception.
        /// </summary>
        public string DownloadReportPurchase(object parameter, List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            try
            {
                WriteExcelUsingNPOI writeExcel = new WriteExcelUsingNPOI();
                StringBuilder headerRow = new StringBuilder();
                headerRow.Append("Receipt Number,");
                headerRow.Append("Invoice Number,");
                headerRow.Append("Invoice Date,");
                headerRow.Append("Party Name,");
                headerRow.Append("State,");
                headerRow.Append("GST Number,");
                headerRow.Append("Basic Amount,");
                headerRow.Append("GST Amount,");
                headerRow.Append("Total Amount");
                StringBuilder bodyRows = new StringBuilder();
                bodyRows.AppendLine();
                foreach (TransactionHeadListEntity item in List)
                {
                    StringBuilder bodyRow = new StringBuilder();
                    bodyRow.Append(item.Head.ReceiptNumber);
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(item.Head.InvoiceNumber);
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(item.Head.InvoiceDate.ToShortDateString());
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(GetName(item));
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(GetState(item));
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(GetGSTNumber(item));
                    bodyRow.Append(Constant.SEPRATOR);
                    // Basic amount is the total minus GST, rounded to 2 places. For example,
                    // TotalPrice 1180 and GST 180 give 1000, 180 and 1180 in the last three cells.
                    bodyRow.Append(Math.Round(item.Head.TotalPrice - item.Head.GST, 2));
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(Math.Round(item.Head.GST, 2));
                    bodyRow.Append(Constant.SEPRATOR);
                    bodyRow.Append(item.Head.TotalPrice);
                    bodyRows.AppendLine(bodyRow.ToString());
                }

                if (!Directory.Exists(CommonInfo.ReportFolderPath))
                {
                    Directory.CreateDirectory(CommonInfo.ReportFolderPath);
                }

                string filename = transactionType.ToString() + "_Report" + CommonInfo.TimePostFix + ".xlsx";
                string filePath = Path.Combine(CommonInfo.ReportFolderPath, filename);
                // The header has no trailing comma, so the split gives exactly nine column names.
                List<string> header = headerRow.ToString().Split(',').ToList();
                writeExcel.CreateFormattedExcel(filePath, header, bodyRows);
                return filePath;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModelHelper-DownloadReport", ex);
                return "";
            }

        }

        /// <summary>
        /// Writes the five sale sheets in order into the shared sale folder, then zips that folder.
        /// Returns the folder path rather than the zip path, or "" after logging an exception.
        /// </summary>
        public string DownloadReportSale(object parameter, List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            try
            {
                CreateB2BForTallyImport(List, transactionType);
                // The B2B path is kept only to locate the folder that all five sheets share.
                string b2bFilename = CreateB2BExcelFile(List, transactionType);
                CreateB2CExcelFile(List, transactionType);
                CreateB2BHSNWiseExcelFile(List, transactionType);
                CreateB2CHSNWiseExcelFile(List, transactionType);

                // All sale files share one folder from GetFilePathFor, beside the GSTR-1 and
                // GSTR-3B files. The folder is zipped to a sibling .zip file (that path plus
                // ".zip") and kept.
                string zipFolder = Path.GetDirectoryName(b2bFilename);
                string zipFile = zipFolder + ".zip";
                // ZipFile.CreateFromDirectory throws when the destination already exists, so an
                // earlier zip with the same name is removed first.
                if (File.Exists(zipFile))
                {
                    File.Delete(zipFile);
                }
                ZipFile.CreateFromDirectory(zipFolder, zipFile);
                return zipFolder;
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModelHelper-DownloadReport", ex);
                return "";
            }
        }

        /// <summary>
        /// Writes one row per effective party state and GST slab with the taxable value of B2C
        /// invoices. Because &amp;&amp; binds tighter than ||, the MarkForGST test applies only to
        /// invoices without a partner. An invoice with a partner qualifies whenever that partner
        /// has neither a GST nor an Adhaar number.
        /// </summary>
        private string CreateB2CExcelFile(List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            Dictionary<CommonLib.GSTTaxSlabEnum, decimal> dictionaryGST = new Dictionary<GSTTaxSlabEnum, decimal>();
            StringBuilder headerRow = new StringBuilder();
            headerRow.Append("Place of Supply,");
            headerRow.Append("Rate,");
            headerRow.Append("Taxable Value (Without Tax),");
            StringBuilder bodyRows = new StringBuilder();
            bodyRows.AppendLine();


            var invoicesB2C = List.Where(x => x.Head.MarkForGST && x.Partner == null && ((string.IsNullOrEmpty(x.Head.GSTNumber) || string.IsNullOrWhiteSpace(x.Head.GSTNumber)) && (string.IsNullOrEmpty(x.Head.AdhaarNumber) || string.IsNullOrWhiteSpace(x.Head.AdhaarNumber))) || x.Partner != null && (string.IsNullOrEmpty(x.Partner.GSTNumber) && string.IsNullOrEmpty(x.Partner.AdhaarNumber)));
            // The effective state is the partner's code when a partner exists, otherwise the
            // head's. Several groups can share one effective state, for example partner state 24
            // with differing head codes. The stateCodes list makes each state produce rows only
            // once.
            var invoicesB2CGrouped = invoicesB2C.GroupBy(x => new { NewPartyStateCode = x.Head.StateCode, ExistintPartyStateCode = x.Partner?.StateCode });
            List<string> stateCodes = new List<string>();
            foreach (var item in invoicesB2CGrouped)
            {
                string stateCode = item.Key.ExistintPartyStateCode != null ? item.Key.ExistintPartyStateCode : item.Key.NewPartyStateCode;
                string stateName = stateCode + "-" + CommonFunc.GetStateNameByValue(stateCode);
                if (!stateCodes.Contains(stateCode))
                {
                    // Resetting to null makes GetGSTSum start a fresh dictionary for this state.
                    // If no invoice matches, it stays null and AddRows writes nothing.
                    dictionaryGST = null;
                    // The full list is filtered again with the same B2C test, this time by
                    // effective state, so every invoice of the state is summed into one
                    // dictionary.
                    foreach (var subItem in List.Where(x => x.Head.MarkForGST && x.Partner == null && ((string.IsNullOrEmpty(x.Head.GSTNumber) || string.IsNullOrWhiteSpace(x.Head.GSTNumber)) && (string.IsNullOrEmpty(x.Head.AdhaarNumber) || string.IsNullOrWhiteSpace(x.Head.AdhaarNumber))) || x.Partner != null && (string.IsNullOrEmpty(x.Partner.GSTNumber) && string.IsNullOrEmpty(x.Partner.AdhaarNumber))).Where(x => (x.Partner != null && x.Partner.StateCode == stateCode) || (x.Partner == null && x.Head.StateCode == stateCode)))
                    {
                        var bodyList = _manageTransactions.ListBody(subItem.Head.Id);
                        dictionaryGST = GetGSTSum(bodyList, ref dictionaryGST, transactionType);
                    }

                    if (!stateCodes.Contains(stateCode))
                    {
                        stateCodes.Add(stateCode);
                    }

                    // Each slab becomes a row of "code-name", rate and taxable value. For example,
                    // state 24 with 1000 at one slab and 500 at another gives two rows.
                    AddRows(dictionaryGST, bodyRows, stateName);
                }
            }

            if (!Directory.Exists(CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(CommonInfo.ReportFolderPath);
            }

            // The returned path keeps the .csv extension even when WriteInExcel succeeded and
            // wrote the .xlsx beside it.
            string filePath = GetFilePathFor("B2C", transactionType);
            if (!WriteInExcel(headerRow, bodyRows, filePath))
            {
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
            }
            return filePath;
        }

        /// <summary>
        /// Aggregates B2C line items, using the same test as CreateB2CExcelFile, into one row per
        /// HSN code, slab and party state. An invoice whose lines fail to load or sum is logged and
        /// skipped.
        /// </summary>
        private string CreateB2CHSNWiseExcelFile(List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            Dictionary<string, HSNDetail> dictionaryPartnersWithHSN = new Dictionary<string, HSNDetail>();
            Func<TransactionHeadListEntity, bool> expForB2C = x => x.Head.MarkForGST && x.Partner == null && ((string.IsNullOrEmpty(x.Head.GSTNumber) || string.IsNullOrWhiteSpace(x.Head.GSTNumber)) && (string.IsNullOrEmpty(x.Head.AdhaarNumber) || string.IsNullOrWhiteSpace(x.Head.AdhaarNumber))) || x.Partner != null && (string.IsNullOrEmpty(x.Partner.GSTNumber) && string.IsNullOrEmpty(x.Partner.AdhaarNumber));
            
            var invoicesB2C = List.Where(expForB2C);
            StringBuilder headerRow = new StringBuilder();
            AddHSNWiseHeader(headerRow);
            StringBuilder bodyRows = new StringBuilder();
            bodyRows.AppendLine();

            foreach (TransactionHeadListEntity item in invoicesB2C)
            {
                try
                {
                    var bodyList = _manageTransactions.ListBody(item.Head.Id);
                    GetHSNDetail(dictionaryPartnersWithHSN, item, bodyList);
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }


            GetBodyText(dictionaryPartnersWithHSN, bodyRows);

            if (!Directory.Exists(CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(CommonInfo.ReportFolderPath);
            }
            
            string filePath = GetFilePathFor("B2CHSNWise", transactionType);
            if (!WriteInExcel(headerRow, bodyRows, filePath))
            {
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
            }
            return filePath;
        }

        /// <summary>
        /// The trailing comma makes the split in WriteInExcel yield an empty tenth header. This
        /// lines up with the trailing comma that AddCellValue leaves after each row's last cell.
        /// </summary>
        private static void AddHSNWiseHeader(StringBuilder header)
        {
            header.Append("HSN Number,");
            header.Append("Quantity,");
            header.Append("Unit,");
            header.Append("Taxable Value(INR),");
            header.Append("GST(%),");
            header.Append("IGST(INR),");
            header.Append("CGST(INR),");
            header.Append("SGST(INR),");
            header.Append("State,");
        }

        /// <summary>
        /// Adds each line item into the dictionary entry keyed by HSN code, slab name and party
        /// state code, creating the entry when missing. Tax goes wholly to IGST when the party
        /// state differs from CommonInfo.StoreStateCode, otherwise it is split in halves between
        /// CGST and SGST. For example, taxable 1000 at rate 18 gives IGST 180 across states, or
        /// CGST 90 and SGST 90 within the store's state.
        /// </summary>
        private static void GetHSNDetail(Dictionary<string, HSNDetail> hsnDetailPairs, TransactionHeadListEntity item, List<TransactionBodyListEntity> bodyList)
        {

            HSNDetail hsnDetail = null;
            bool newEntry = false;
            foreach (var body in bodyList)
            {
                // Unlike the null test in CreateB2CExcelFile, an empty partner state code here
                // also falls back to the head's state.
                string partyStateCode = !string.IsNullOrEmpty(item.Partner?.StateCode) ? item.Partner?.StateCode : item.Head.StateCode;
                string key = body.Body.HSNCode + body.Body.GSTTaxSlab.ToString() + partyStateCode;
                
                
                if (hsnDetailPairs.ContainsKey(key))
                {
                    newEntry = false;
                    hsnDetail = hsnDetailPairs[key];
                }
                else
                {
                    newEntry = true;
                    hsnDetail = new HSNDetail();
                }
                // HSN, rate and state are the same for every line under one key, since they form
                // the key. Unit is simply overwritten, so it holds the unit of the last line
                // added.
                hsnDetail.HSNNumber = body.Body.HSNCode;
                hsnDetail.Quantity += body.Body.Quantity;
                decimal taxablevalue = CommonCalucation.GetSumPrice(body, body.Body.Quantity.ToString(), item.Head.MarkForGST,true, body.Body.Discount.ToString(), item.Head.TransactionType, 1, 2);
                hsnDetail.TaxableValue += taxablevalue;
                hsnDetail.GSTRate = CommonFunc.GetEnumDescription(body.Body.GSTTaxSlab);
                // The rate comes from the slab's enum description; if that text is not a number,
                // TryParse leaves 0 and all three tax amounts stay 0.
                Decimal.TryParse(hsnDetail.GSTRate, out decimal GSTRate);
                hsnDetail.Unit = body.Body.Unit;
                hsnDetail.IGST += partyStateCode != CommonInfo.StoreStateCode ? taxablevalue * GSTRate / 100 : 0;
                hsnDetail.CGST += partyStateCode == CommonInfo.StoreStateCode ? taxablevalue * GSTRate / 100 / 2 : 0;
                hsnDetail.SGST += partyStateCode == CommonInfo.StoreStateCode ? taxablevalue * GSTRate / 100 / 2 : 0;
                hsnDetail.State = GetStateNameByValue(partyStateCode);
                if (newEntry)
                {
                    hsnDetailPairs.Add(key, hsnDetail);
                }
                else
                {
                    hsnDetailPairs[key] = hsnDetail;
                }
            }
        }

        /// <summary>
        /// Appends one row per dictionary entry, in the dictionary's enumeration order. Each row
        /// ends with the comma left by AddCellValue.
        /// </summary>
        private static void GetBodyText(Dictionary<string, HSNDetail> hsnDetailPairs, StringBuilder body)
        {
            StringBuilder row = new StringBuilder();
            foreach (var item in hsnDetailPairs)
            {
                row = new StringBuilder();
                AddCellValue(item.Value.HSNNumber, row);
                AddCellValue(item.Value.Quantity, row);
                AddCellValue(item.Value.Unit, row);
                AddCellValue(item.Value.TaxableValue, row);
                AddCellValue(item.Value.GSTRate, row);
                AddCellValue(item.Value.IGST, row);
                AddCellValue(item.Value.CGST, row);
                AddCellValue(item.Value.SGST, row);
                AddCellValue(item.Value.State, row);
                body.AppendLine(row.ToString());
            }
        }

        /// <summary>
        /// Writes one row per slab with the given place of supply. A null dictionary, meaning no
        /// matching invoice, adds nothing.
        /// </summary>
        private static void AddRows(Dictionary<CommonLib.GSTTaxSlabEnum, decimal> dictionaryGST, StringBuilder body, string pos)
        {
            if (dictionaryGST == null)
            {
                return;
            }
            foreach (var GST in dictionaryGST)
            {
                StringBuilder bodyRow = new StringBuilder();
                AddCellValue(pos, bodyRow);
                AddCellValue(CommonFunc.GetEnumDescription(GST.Key), bodyRow);
                AddCellValue(GST.Value, bodyRow);
                body.AppendLine(bodyRow.ToString());
            }
        }

        /// <summary>
        /// Groups the line items by slab and adds each group's GetSumPrice total into the given
        /// dictionary, creating it when null. The dictionary is both updated through ref and
        /// returned. For example, lines of 400 and 600 at one slab and 500 at another add 1000 and
        /// 500 to those two keys, on top of earlier sums.
        /// </summary>
        private Dictionary<CommonLib.GSTTaxSlabEnum, decimal> GetGSTSum(List<TransactionBodyListEntity> bodyList,
            ref Dictionary<CommonLib.GSTTaxSlabEnum, decimal> dictionaryGST, CommonLib.TransactionType transactionType)
        {
            if (dictionaryGST == null)
            {
                dictionaryGST = new Dictionary<CommonLib.GSTTaxSlabEnum, decimal>();
            }
            var bodyGroupedOnGSTSlab = bodyList.GroupBy(x => x.Body.GSTTaxSlab);

            foreach (var item in bodyGroupedOnGSTSlab)
            {
                // showGST is passed as true for every line, whereas GetHSNDetail passes the head's
                // MarkForGST.
                decimal sum = item.Sum(x => CommonCalucation.GetSumPrice(x, x.Body.Quantity.ToString(), true, true, x.Body.Discount.ToString(), transactionType, 1, 2));
                if (dictionaryGST.ContainsKey(item.Key))
                {
                    dictionaryGST[item.Key] += sum;
                }
                else
                {
                    dictionaryGST.Add(item.Key, sum);
                }
            }

            return dictionaryGST;
        }

        /// <summary>
        /// Appends the value and then a comma, so every row built this way ends with a comma. A
        /// null value appends nothing and leaves an empty cell.
        /// </summary>
        private static void AddCellValue(object value, StringBuilder row)
        {
            row.Append(value);
            row.Append(",");
        }

        /// <summary>
        /// Builds the path of one sale sheet inside a per-type subfolder of the report folder,
        /// creating that subfolder if needed. For example, Sale and "B2C" give
        /// ReportFolderPath/Sale_Report{postfix}/Sale_Report_B2C{postfix}.csv.
        /// </summary>
        public string GetFilePathFor(string invoiceType, CommonLib.TransactionType transactionType)
        {
            string folderName = transactionType.ToString() + "_Report" + CommonInfo.TimePostFix;
            string filename = transactionType.ToString() + "_Report_" + invoiceType + CommonInfo.TimePostFix + ".csv";

            string folderPath = Path.Combine(CommonInfo.ReportFolderPath, folderName);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return Path.Combine(folderPath, filename);
        }

        /// <summary>
        /// Writes one row per line item of each B2B invoice for import. An invoice counts as B2B
        /// when its partner has a GST or Adhaar number, or its head has either, even when a partner
        /// is attached; MarkForGST is not checked.
        /// </summary>
        private string CreateB2BForTallyImport(List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            StringBuilder headerRow = new StringBuilder();


            headerRow.Append("Date,");
            headerRow.Append("Voucher No,");
            headerRow.Append("Party Name,");
            headerRow.Append("Sales Ledger,");
            headerRow.Append("Item Name,");
            headerRow.Append("Item Qty,");
            headerRow.Append("Item Rate,");
            headerRow.Append("Per,");
            headerRow.Append("Item Basci Amt,");
            headerRow.Append("SGST,");
            headerRow.Append("CGST,");
            headerRow.Append("Total Amount");
            StringBuilder bodyRows = new StringBuilder();
            bodyRows.AppendLine();

            var invoicesB2B = List.Where(x =>
                            (x.Partner != null && (!string.IsNullOrEmpty(x.Partner.GSTNumber) || !string.IsNullOrEmpty(x.Partner.AdhaarNumber)))
                                || !string.IsNullOrEmpty(x.Head.GSTNumber)
                                || !string.IsNullOrEmpty(x.Head.AdhaarNumber))
                            .ToList();

            foreach (TransactionHeadListEntity item in invoicesB2B)
            {
                try
                {
                    var bodyList = _manageTransactions.ListBody(item.Head.Id);
                    foreach (var body in bodyList)
                    {
                        StringBuilder row = new StringBuilder();
                        AddCellValue(item.Head.Date, row);
                        AddCellValue(item.Head.ReceiptNumber, row);
                        AddCellValue(GetName(item), row);
                        AddCellValue("Sales AC", row);
                        AddCellValue(body.Body.ProductName, row);
                        AddCellValue(body.Body.Quantity, row);
                        AddCellValue(body.Body.Price, row);
                        AddCellValue(body.Body.Unit, row);
                        // DefaultValueForDivide is parsed for every line; TryParse yields 0 when
                        // it is null or not a number.
                        Decimal.TryParse(_defaultValueForDivideBy, out decimal defaultValueForDivideBy);
                        string pricingQuantity = GetQuantity(body.Body.Quantity.ToString(), body.Body.Weight);
                        // GetSumPrice receives a new list entity wrapping the same Body, with the
                        // chosen pricing quantity and the configured divide-by and decimal places.
                        var body2Copy = new TransactionBodyListEntity() { Body = body.Body };
                        decimal basicAmount = CommonCalucation.GetSumPrice(body2Copy, pricingQuantity, showGST: true, true, body.Body.Discount.ToString(), item.Head.TransactionType, defaultValueForDivideBy, _defaultValueForDecimalPlaces);
                        AddCellValue(basicAmount, row);
                        Decimal.TryParse(CommonFunc.GetEnumDescription(body.Body.GSTTaxSlab), out decimal GSTRate);
                        // Tax is always split in halves here, whatever the party state. For
                        // example, basic 1000 at rate 18 gives 180 of tax, written as 90 and 90,
                        // and a total of 1180.
                        decimal gstAmount = (basicAmount * GSTRate) / 100; 
                        AddCellValue(gstAmount / 2, row);
                        AddCellValue(gstAmount / 2, row);
                        AddCellValue(basicAmount + gstAmount, row);
                        bodyRows.AppendLine(row.ToString());
                    }

                }
                catch
                {
                    log.Error("TransactionsViewModelHelper-DownloadReport");
                }
            }

            if (!Directory.Exists(CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(CommonInfo.ReportFolderPath);
            }
            string filePath = GetFilePathFor("B2BTally", transactionType);
            if (!WriteInExcel(headerRow, bodyRows, filePath))
            {
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
            }
            return filePath;
        }

        /// <summary>
        /// Read only by CreateB2BForTallyImport, which parses the text as the divide-by value.
        /// </summary>
        public string DefaultValueForDivide { get => _defaultValueForDivideBy; set => _defaultValueForDivideBy = value; }
        public int DefaultValueForDecimalPlaces { get => _defaultValueForDecimalPlaces; set => _defaultValueForDecimalPlaces = value; }

        /// <summary>
        /// Example: with the flag on and a null weight, or with an empty quantity, the pricing
        /// quantity becomes "1".
        /// </summary>
        private string GetQuantity(string quantity, decimal? weight)
        {
            string pricingQuantity = quantity;
            if (UseWeightForMultiplication)
            {
                pricingQuantity = weight?.ToString();
            }

            return string.IsNullOrEmpty(pricingQuantity) ? "1" : pricingQuantity;
        }

        /// <summary>
        /// Writes one row per B2B invoice, using the same test as the Tally sheet. All of an
        /// invoice's slabs go into a single row as pipe-joined rate descriptions and matching
        /// pipe-joined taxable amounts, for example amounts 1000|500. Dictionary Keys and Values
        /// enumerate in the same order, so the two lists pair up.
        /// </summary>
        private string CreateB2BExcelFile(List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            StringBuilder headerRow = new StringBuilder();
            headerRow.Append("GST Number,");
            headerRow.Append("Adhaar Number,");
            headerRow.Append("Party Name,");
            headerRow.Append("Invoice Number,");
            headerRow.Append("Invoice Date,");
            headerRow.Append("Invoice Value With Tax,");
            headerRow.Append("Place of Supply,");
            headerRow.Append("Reverse Charge,");
            headerRow.Append("Invoice Type,");
            headerRow.Append("ECommerce GSTIN,");
            headerRow.Append("Rate,");
            // Like the HSN header, this ends with a comma to match the trailing comma on each row.
            headerRow.Append("Taxable Value(Without Tax),");
            StringBuilder bodyRows = new StringBuilder();
            bodyRows.AppendLine();

            var invoicesB2B = List.Where(x =>
                            (x.Partner != null && (!string.IsNullOrEmpty(x.Partner.GSTNumber) || !string.IsNullOrEmpty(x.Partner.AdhaarNumber)))
                                || !string.IsNullOrEmpty(x.Head.GSTNumber)
                                || !string.IsNullOrEmpty(x.Head.AdhaarNumber))
                            .ToList();

            foreach (TransactionHeadListEntity item in invoicesB2B)
            {
                try
                {

                    StringBuilder bodyRow = new StringBuilder();
                    AddCellValue(GetGSTNumber(item), bodyRow);
                    AddCellValue(GetAdhaarNumber(item), bodyRow);
                    AddCellValue(GetName(item), bodyRow);
                    AddCellValue(item?.Head.ReceiptNumber, bodyRow);
                    AddCellValue(item?.Head.Date.ToString("dd-MMM-yy"), bodyRow);
                    AddCellValue(item?.Head.TotalPrice, bodyRow);
                    string stateName = GetState(item);
                    string stateCode = GetStateCode(item);
                    // Place of supply is written as "name-code", the reverse of the "code-name"
                    // order in the B2C sheet.
                    AddCellValue(stateName + "-" + stateCode, bodyRow);
                    // Fixed values: reverse charge "N", invoice type "Regular" and an empty
                    // e-commerce GSTIN.
                    AddCellValue("N", bodyRow);
                    AddCellValue("Regular", bodyRow);
                    AddCellValue("", bodyRow);
                    // This overload loads the invoice's line items again and sums them into a
                    // fresh dictionary.
                    var dictionaryGST = GetGSTSum(item?.Head.Id, transactionType);
                    string rates = string.Join<string>('|', dictionaryGST.Keys.Select(x => CommonFunc.GetEnumDescription(x)));
                    string amounts = string.Join<decimal>('|', dictionaryGST.Values);
                    AddCellValue(rates, bodyRow);
                    AddCellValue(amounts, bodyRow);
                    bodyRows.AppendLine(bodyRow.ToString());

                }
                catch
                {
                    log.Error("TransactionsViewModelHelper-DownloadReport");
                }
            }

            if (!Directory.Exists(CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(CommonInfo.ReportFolderPath);
            }
            string filePath = GetFilePathFor("B2B", transactionType);
            if (!WriteInExcel(headerRow, bodyRows, filePath))
            {
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
            }
            return filePath;
        }

        /// <summary>
        /// Aggregates B2B line items through GetHSNDetail just as the B2C HSN sheet does. Because
        /// the dictionary is changed in place, an invoice that fails partway keeps the sums already
        /// added.
        /// </summary>
        private string CreateB2BHSNWiseExcelFile(List<TransactionHeadListEntity> List, CommonLib.TransactionType transactionType)
        {
            StringBuilder headerRow = new StringBuilder();
            AddHSNWiseHeader(headerRow);
            StringBuilder bodyRows = new StringBuilder();
            bodyRows.AppendLine();

            var invoicesB2B = List.Where(x =>
                            (x.Partner != null && (!string.IsNullOrEmpty(x.Partner.GSTNumber) || !string.IsNullOrEmpty(x.Partner.AdhaarNumber)))
                                || !string.IsNullOrEmpty(x.Head.GSTNumber)
                                || !string.IsNullOrEmpty(x.Head.AdhaarNumber))
                            .ToList();
            Dictionary<string, HSNDetail> dictionaryPartnersWithHSN = new Dictionary<string, HSNDetail>();
            foreach (TransactionHeadListEntity item in invoicesB2B)
            {
                try
                {
                    var bodyList = _manageTransactions.ListBody(item.Head.Id);
                    GetHSNDetail(dictionaryPartnersWithHSN, item, bodyList);
                }
                catch
                {
                    log.Error("TransactionsViewModelHelper-DownloadReport");
                }
            }

            GetBodyText(dictionaryPartnersWithHSN, bodyRows);

            if (!Directory.Exists(CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(CommonInfo.ReportFolderPath);
            }
            string filePath = GetFilePathFor("B2BHSNWise", transactionType);
            if (!WriteInExcel(headerRow, bodyRows, filePath))
            {
                string result = headerRow.ToString() + bodyRows.ToString();
                File.WriteAllText(filePath, result);
            }
            return filePath;
        }

        /// <summary>
        /// Splits the header on commas and writes an .xlsx next to the given path; the caller's
        /// path string is unchanged. Returns false after logging any exception, and the caller then
        /// writes the CSV instead. Commas inside cell values are replaced along with the
        /// separators.
        /// </summary>
        private bool WriteInExcel(StringBuilder header, StringBuilder body, string filePath)
        {
            try
            {
                WriteExcelUsingNPOI writeExcel = new WriteExcelUsingNPOI();
                List<string> headers = header.ToString().Split(',').ToList();
                filePath = Path.ChangeExtension(filePath, ".xlsx");
                // The rows are joined by commas for that CSV; the spreadsheet splits cells on SEPRATOR.
                writeExcel.CreateFormattedExcel(filePath, headers, new StringBuilder(body.ToString().Replace(",", Constant.SEPRATOR)));
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// The partner's value is used whenever a partner is attached, even if it is empty. The
        /// head's value is used only without a partner, and the other getters below follow the same
        /// rule.
        /// </summary>
        private string GetGSTNumber(TransactionHeadListEntity item)
        {
            if (item.Partner != null)
            {
                return item.Partner.GSTNumber;
            }
            else
            {
                return item.Head.GSTNumber;
            }
        }
        private string GetAdhaarNumber(TransactionHeadListEntity item)
        {
            if (item.Partner != null)
            {
                return item.Partner.AdhaarNumber;
            }
            else
            {
                return item.Head.AdhaarNumber;
            }
        }

        /// <summary>
        /// A partner supplies its stored state name; without one, the name is looked up from the
        /// head's state code.
        /// </summary>
        private string GetState(TransactionHeadListEntity item)
        {
            if (item.Partner != null)
            {
                return item.Partner.State;
            }
            else
            {
                return GetStateNameByValue(item.Head.StateCode);
            }
        }
        private string GetStateCode(TransactionHeadListEntity item)
        {
            if (item.Partner != null)
            {
                return item.Partner.StateCode;
            }
            else
            {
                return item.Head.StateCode;
            }
        }
        private string GetName(TransactionHeadListEntity item)
        {
            if (item.Partner != null)
            {
                return item.Partner.Name;
            }
            else
            {
                return item.Head.PartyName;
            }
        }

        /// <summary>
        /// Sums one invoice's line items per slab, starting from an empty dictionary.
        /// </summary>
        private Dictionary<CommonLib.GSTTaxSlabEnum, decimal> GetGSTSum(string headId, CommonLib.TransactionType transactionType)
        {
            Dictionary<CommonLib.GSTTaxSlabEnum, decimal> dictionaryGST = new Dictionary<CommonLib.GSTTaxSlabEnum, decimal>();
            var bodyList = _manageTransactions.ListBody(headId);
            dictionaryGST = GetGSTSum(bodyList, ref dictionaryGST, transactionType);
            return dictionaryGST;
        }

        /// <summary>
        /// These flags are read by DownloadReport; _allReports turns on both the JSON and the sheet
        /// output.
        /// </summary>
        private bool _allReports;
        private bool _excelReport;
        private bool _jsonReport;
        /// <summary>
        /// Null until DefaultValueForDivide is set.
        /// </summary>
        private string _defaultValueForDivideBy;
        private int _defaultValueForDecimalPlaces;

        /// <summary>
        /// Must be called before DownloadReport, whose branches are chosen only from these three
        /// flags.
        /// </summary>
        public void SetReportSelection(bool allReports, bool excelReport, bool jsonReport)
        {
            _allReports = allReports;
            _excelReport = excelReport;
            _jsonReport = jsonReport;
        }
    }
}
