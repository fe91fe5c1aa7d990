/*
 * Plain record of amounts, rate, place and type values, where flag starts as 'N' unless set and
 * the nullable rt can stay null.
 */
namespace GSTRAPI
{
    public class B2CSInvoiceForOfflineJSON
    {
        public decimal csamt { get; set; }
        public decimal samt { get; set; }
        public decimal? rt { get; set; }
        public string pos { get; set; }
        public decimal txval { get; set; }
        public string typ { get; set; }
        public decimal camt { get; set; }
        public decimal iamt { get; set; }
        public string sply_ty { get; set; }
        public char flag { get; set; } = 'N';

    } //B2CSInvoiceForOfflineJSON
}
