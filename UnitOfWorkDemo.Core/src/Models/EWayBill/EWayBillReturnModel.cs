/*
 * Carries e-way bill details back, including the bill number, validity window, cancellation state
 * and an error message.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.EWayBill
{
    public class EWayBillReturnModel
    {
        public string? VehicleNumber { get; set; }
        public string? EWayBillNumber { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an unset value is DateTime.MinValue, while the cancel
        /// date is a string.
        /// </summary>
        public DateTime EwayBillDate { get; set; }
        public DateTime ValidUpto { get; set; }
        public string? TransporterId { get; set; }
        public bool IsCancelledEWayBill { get; set; }
        public string? CancelEwayBillDate { get; set; }
        public string? ShippedToId { get; set; }
        public string? ErrorMessage { get; set; }
    }
}
