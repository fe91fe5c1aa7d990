/*
 * Declares one asynchronous operation that parses an invoice PDF at a path into a transaction
 * head-and-body result for a company and client.
 */
using Newtonsoft.Json.Linq;
using UnitOfWorkDemo.Core.Models.Transaction;
using CommonLib;
using System;
using System.Threading.Tasks;

namespace BusinessLayer.Interface
{
    public interface IManageInvoiceAPI
    {      
        Task<TransactionHeadNBodyReturnDTONew> ParseInvoice(string pdfPath, TransactionType transactionType,string companyId,Guid clientId);
    }
}
