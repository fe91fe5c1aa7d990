/*
 * Return shapes pairing a transaction head list entity with body data: the first holds a single
 * body entity, the New variant a list of them.
 */
using EntityLayer;
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionHeadNBodyReturnDTO
    {
        public TransactionHeadListEntity TransactionHeadListEntity { get; set; }
        public TransactionBodyListEntity TransactionBodyListEntity { get; set; }
    }
    public class TransactionHeadNBodyReturnDTONew
    {
        public TransactionHeadListEntity TransactionHeadListEntity { get; set; }
        public List<TransactionBodyListEntity> TransactionBodyListEntity { get; set; }
    }
}
