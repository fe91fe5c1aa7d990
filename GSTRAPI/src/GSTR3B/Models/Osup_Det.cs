/*
 * Holds SupplyDetailBase's five amounts, which GSTR3BService fills from GSTR-1 summary totals,
 * with csamt set to zero.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Osup_Det : SupplyDetailBase
    {

    }
}
