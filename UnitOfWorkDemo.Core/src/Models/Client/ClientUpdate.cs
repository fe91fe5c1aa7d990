/*
 * Carries client changes keyed by a required Guid Id, with key fields, per-platform start and
 * expiry dates, and an optional CoupanCode and PaymentId.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.Client
{
    public class ClientUpdate
    {
        public Guid Id { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }

        public string Key { get; set; }
        public string KeyForDesktop { get; set; }

        public DateTime? StartDateForDesktopSoft { get; set; }

        public DateTime? ExpiryDateForDesktopSoft { get; set; }

        public DateTime? StartDateForMobileApp { get; set; }

        public DateTime? ExpiryDateForMobileApp { get; set; }
        public string? CoupanCode { get; set; }
        public string? PaymentId { get; set; }
		/// <summary>
		/// This property is not nullable, so an omitted value reads as the enum's default, its zero
		/// value.
		/// </summary>
		public CommonLib.SoftwareType SoftwareType { get; set; }
	}
}
