/*
 * Collects the data for one e-way bill post: the party id, bill-to and ship-to details,
 * transaction head and body lines, and the summed amounts.
 */
using CommonLib;
using EntityLayer;
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.Party;
using UnitOfWorkDemo.Core.Models.Transaction;

namespace UnitOfWorkDemo.Core.Models.EWayBill
{
    public class EWayBillPostModel
    {
        public string PartyId { get; set; }
        public string? TransportDocumentNumber { get; set; }
        public TransactionHeadPost TransactionHead { get; set; }
        public List<TransactionBodyEntity> TransactionBody { get; set; }
        public UserDetail PartyDetail { get; set; }
        public UserDetail ShipToPartyDetail { get; set; }
        /// <summary>
        /// ShippedBySelf is a plain bool, so an unset value reads as false.
        /// </summary>
        public bool ShippedBySelf { get; set; }
        public decimal TotalValue { get; set; }
        public decimal TotalInVoiceValue { get; set; }
        public decimal OtherAmount { get; set; }
        public decimal TotalGST { get; set; }
    }
}
