/*
 * Carries a payment edit. It matches PaymentPost field for field and adds HeadId.
 */
using System;
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Payment
{
    public class PaymentUpdate
    {
        public string HeadId { get; set; }
        public string PartyId { get; set; }
        /// <summary>
        /// Deposit is a non-nullable decimal, so an unset value reads as 0.
        /// </summary>
        public decimal Deposit { get; set; }
        public string companyId { get; set; }
        public string? Description { get; set; }
        public DateTime? Date { get; set; }
        public List<ImageModel>? Images { get; set; }
    }
}
