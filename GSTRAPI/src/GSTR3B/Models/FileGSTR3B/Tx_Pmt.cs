/*
 * Wraps the tx_py entries of FileGSTR3BModel.tx_pmt; the collection may be null.
 */
using System.Collections.Generic;

namespace GSTRAPI.GSTR3B.Models.FileGSTR3B
{
    public class Tx_Pmt
    {
        public ICollection<Tx_Py>? tx_py { get; set; }
    }
}
