/*
 * Carries client input with an optional Id and SoftwareType, per-platform keys, an optional
 * CoupanCode, and separate start and expiry dates for desktop software and the mobile app.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.Client
{
    public class ClientPost
    {
        public Guid? Id { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string UserId { get; set; }
        public CommonLib.SoftwareType? SoftwareType { get; set; }

        public string KeyForDesktop { get; set; }

        public string KeyForMobile { get; set; }


        /// <summary>
        /// Each date is nullable, so any of the four may be absent on its own.
        /// </summary>
        public DateTime? StartDateForDesktopSoft { get; set; }

        public DateTime? ExpiryDateForDesktopSoft { get; set; }

        public DateTime? StartDateForMobileApp { get; set; }

        public DateTime? ExpiryDateForMobileApp { get; set; }
        public string? CoupanCode { get; set; }

    }
}
