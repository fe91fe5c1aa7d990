/*
 * Same five amounts as SupplyDetailBase, used for Sup_Details.isup_rev.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Isup_Rev : SupplyDetailBase
    {
    }
}
