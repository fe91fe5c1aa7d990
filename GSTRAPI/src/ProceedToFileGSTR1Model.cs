/*
 * Internal request body carrying only gstin and ret_period.
 */
namespace GSTRAPI
{
    internal class ProceedToFileGSTR1Model
    {
        public string gstin { get; set; }
        public string ret_period { get; set; }
    }
}
