/*
 * Wraps one Intr_Details for the intr_ltfee member of both GSTR-3B models.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Intr_LtFee
    {
        public Intr_Details intr_details { get; set; }
    }
}
