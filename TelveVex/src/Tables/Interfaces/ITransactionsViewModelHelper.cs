/*
 * Declares the transaction report contract: finding a file path for an invoice and transaction
 * type, downloading a month and year report, and choosing which report formats to produce.
 */
using CommonLib;
using EntityLayer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelveVex.Tables.Interfaces
{
    public interface ITransactionsViewModelHelper
    {
        string GetFilePathFor(string invoiceType, TransactionType transactionType);
        Task<Result> DownloadReport(object parameter, List<TransactionHeadListEntity> List, TransactionType transactionType, int month, int year);
        void SetReportSelection(bool allReports, bool excelReport, bool jsonReport);
    }
}
