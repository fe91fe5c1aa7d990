/*
 * Two decimal amounts; with no access modifier, the class is internal to its assembly.
 */
namespace GSTRAPI.GSTR3B.Models
{
    class Ltfee_Details
    {
        public decimal camt { get; set; }
        public decimal samt { get; set; }
    }
}
