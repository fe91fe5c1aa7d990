/*
 * HSN rows split into B2B and B2C lists, used by SaveGSTR1OfflineJson as its hsn section.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class HSNDataComplete
    {
        public IEnumerable<HSNData> hsn_b2b { get; set; }
        public IEnumerable<HSNData> hsn_b2c { get; set; }
    }
}
