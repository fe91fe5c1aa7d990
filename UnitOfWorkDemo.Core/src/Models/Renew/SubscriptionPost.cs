/*
 * Subscription request: mobile, software type, device, OTP, days, CoupanCode and price.
 */
using CommonLib;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Renew
{
    public class SubscriptionPost
    {
        public string Mobile { get; set; }

        /// <summary>
        /// DefaultValue is metadata only; it does not assign Trial, so an unset property holds the
        /// enum's zero value.
        /// </summary>
        [DefaultValue(SoftwareType.Trial)]
        public SoftwareType SoftwareType { get; set; }
        public string DeviceId { get; set; }
        public string OTP { get; set; }
        public bool IsOPTVeryfied { get; set; }
        public int Days { get; set; }
        public string CoupanCode { get; set; }
        public decimal Price { get; set; }
        public bool? IsMobile { get; set; }
    }
}
