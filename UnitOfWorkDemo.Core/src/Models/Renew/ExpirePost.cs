/*
 * Request body carrying a key, a mobile number and a SoftwareType value.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Renew
{
    public class ExpirePost
    {
        public string Key { get; set; }
        public string Mobile { get; set; }
        public SoftwareType SoftwareType { get; set; }
    }
}
