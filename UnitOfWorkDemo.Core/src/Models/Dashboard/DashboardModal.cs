/*
 * Carries two decimal dashboard totals, payable and receivable.
 */
namespace UnitOfWorkDemo.Core.Models.Dashboard
{
    public class DashboardModal
    {
        public decimal TotalPayable { get; set; }
        public decimal TotalReceivable { get; set; }
    }
}
