/*
 * Pairs a transaction head entity with a dictionary of decimal average prices keyed by string.
 */
using System.Collections.Generic;
using EntityLayer;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class RemoveTransactionWithAvgPrice
    {
        public TransactionHeadEntity head { get; set; }
        public Dictionary<string, decimal> averagePrices { get; set; }
    }
}
