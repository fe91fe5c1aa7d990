/*
 * Adds pos, inv_typ and a string rchrg that is "N" unless set.
 */
namespace GSTRAPI
{
    public class InvoiceOfflineJson: InvoiceBaseOfflineJson
    {
        public string pos { get; set; }

        public string inv_typ { get; set; }
        public string rchrg { get; set; } = "N";

    }
}
