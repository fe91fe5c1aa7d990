/*
 * Holds one ctin value with its list of NoteOfflineJson entries.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class CDNR
    {
        //ctin
        public string ctin { get; set; }
        //Items
        public List<NoteOfflineJson> nt { get; set; }

    }
}
