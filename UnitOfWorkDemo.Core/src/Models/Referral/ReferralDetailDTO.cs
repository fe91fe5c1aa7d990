/*
 * One referral row: a name and its installation date, held as text.
 */
namespace UnitOfWorkDemo.Core.Models.Referral
{
    public class ReferralDetailDTO
    {
        public string Name { get; set; }
        public string InstallationDate { get; set; }
    }
}
