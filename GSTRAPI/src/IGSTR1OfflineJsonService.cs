/*
 * Builds the sections of a GSTR-1 offline JSON from a list of transactions: B2B, B2CL and B2CS
 * invoices, credit and debit notes, HSN summary, nil-rated supplies and documents issued. Each
 * section method returns its own model, while NillReturn builds a whole save model for a month and
 * year. ErrorMessages is a read-write list of error strings that sits beside these builders.
 */
using System.Collections.Generic;
using System.Collections;
using GSTRAPI;
using CommonLib;
using Newtonsoft.Json;
using EntityLayer;
using GSTRAPI.Nill;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI
{
    public interface IGSTR1OfflineJsonService
    {
        IEnumerable<B2CSInvoiceForOfflineJSON> GetB2CSInvoicesForOfflineJson(List<TransactionHeadListEntity> list);
        IEnumerable<B2CLInvoiceOfflineJson> GetB2CLInvoices(List<TransactionHeadListEntity> list);
        /// <summary>
        /// If no transaction type is passed, it defaults to Sale.
        /// </summary>
        IEnumerable<B2BInvoiceOfflineJson> GetB2BInvoices(List<TransactionHeadListEntity> list, TransactionType transactionType = TransactionType.Sale);
        List<NilSupply> GetNilSupplies();
        NilInvoice GetNilInvoice(string supplyType);
        IEnumerable<CDNR> GetCDNR(List<TransactionHeadListEntity> lst);
        IEnumerable<CDNUR> GetCDNUR(List<TransactionHeadListEntity> lst);
        HSNDataComplete GetHSNData(List<TransactionHeadListEntity> lst);

        SaveGSTR1OfflineJson NillReturn(int month, int year);
        List<string> ErrorMessages { get; set; }
        doc_issue GetDocuIssue(List<TransactionHeadListEntity> lst);
        Gstr1Nil GetNilRatedInvoice(List<TransactionHeadListEntity> lst, TransactionType transactionType);

        /// <summary>
        /// Looks up an HSN description from both the HSN code and a receipt number.
        /// </summary>
        string GetHSNDescription(string hsnCode, string receiptNumber);
    }
}
