/*
 * Plain record of gstin, ret_period, chksum, an optional newSumFlag and a SecSumModel array.
 */
namespace GSTRAPI
{
    public class FileGSTR1Model
    {
        public string gstin { get; set; }
        public string ret_period { get; set; }
        public string chksum { get; set; }
        public bool? newSumFlag { get; set; }
        public SecSumModel[] sec_sum { get; set; }

    } //FileGSTR1Model
}
