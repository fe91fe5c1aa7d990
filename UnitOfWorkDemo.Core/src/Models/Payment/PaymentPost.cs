/*
 * Carries a new payment: party, deposit amount, company, optional description, date and images.
 */
using System;
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Payment
{
    public class PaymentPost
    {
        public string PartyId { get; set; }
        public decimal Deposit { get; set; }
        public string companyId { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Date is nullable, so a payment may be posted with no date set.
        /// </summary>
        public DateTime? Date { get; set; }
        public List<ImageModel>? Images { get; set; }
    }
}
