/*
 * Groups nil-rated invoice rows with an optional single-character flag.
 */
namespace GSTRAPI.Nill
{
    public class NilSupply
    {
        public List<NilInvoice> NilInvoices {get; set; }
        public char? flag { get; set; }
    }
}
