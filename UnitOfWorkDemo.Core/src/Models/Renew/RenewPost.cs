/*
 * Renewal request carrying a key, mobile, software type, device id, OTP fields and a day count.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Renew
{
    public class RenewPost
    {
        public string Key { get; set; }
        public string Mobile { get; set; }
        public SoftwareType SoftwareType { get; set; }
        public string DeviceId { get; set; }
        public string OTP { get; set; }
        public bool IsOPTVeryfied { get; set; }
        public int Days { get; set; }
        /// <summary>
        /// Nullable, so a request that omits it binds as null.
        /// </summary>
        public bool? IsMobile { get; set; }
    }
}
