/*
 * Holds referral totals: how many referrals, and the amounts earned, paid and remaining.
 */
namespace UnitOfWorkDemo.Core.Models.Referral
{
    public class ReferralDTO
    {
        public int ReferralCount { get; set; }
        public decimal EarnedAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal RemainingAmount { get; set; }
    }
}
