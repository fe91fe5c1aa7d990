/*
 * Stores transaction documents and returns one document's file bytes by head id and company id.
 */
using Common;
using EntityLayer;
using EntityLayer.TableEntity;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface ITransactionDocumentRepository : IGenericRepository<TransactionDocumentEntity>
    {
        Task<byte[]> GetFileByHeadId(string headId,string companyId);
    }

   


}
