/*
 * One tx_py entry, made of two integer codes and a description string.
 */
namespace GSTRAPI.GSTR3B.Models.FileGSTR3B
{
    public class Tx_Py
    {
        public int trans_typ { get; set; }
        public string trans_desc { get; set; }
        public int liab_ldg_id { get; set; }
    }
}
