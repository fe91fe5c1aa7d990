/*
 * Declares asynchronous e-way bill operations: generating one from an invoice head and its body
 * lines, fetching a printable byte array, and cancelling by bill number and head id.
 */
using UnitOfWorkDemo.Core.Models.EWayBill;
using CommonLib;
using EntityLayer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BusinessLayer.Interface
{
    public interface IManageEWayBillAPI
    {
        Task<EWayBillReturnModel> GenerateEWayBill(TransactionHeadEntity invoiceHead, List<TransactionBodyListEntity> body);
        Task<byte[]> PrintEWayBill(string eWayBillNumber, string headId);
        Task<EWayBillReturnModel> CancellEWayBill(string eWayBillNumber, string headId);
    }
}
