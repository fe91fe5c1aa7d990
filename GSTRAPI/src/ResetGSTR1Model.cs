/*
 * Internal body with the same shape as ProceedToFileGSTR1Model: just gstin and ret_period.
 */
namespace GSTRAPI
{
    internal class ResetGSTR1Model
    {
        public string gstin { get; set; }
        public string ret_period { get; set; }

    }
}
