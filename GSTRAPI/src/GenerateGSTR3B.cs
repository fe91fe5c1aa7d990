/*
 * Writes a GSTR-3B summary JSON file for one month from the transactions marked for GST. It sums
 * total price and tax with credit notes subtracted, and it splits tax into integrated tax for
 * partners in another state and central plus state tax otherwise. The taxable value is what is
 * left of the total price once all tax is taken off. Any exception is logged and swallowed, so
 * callers get no sign of failure.
 */
using CommonLib;
using EntityLayer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GSTRAPI
{
    public class GenerateGSTR3B
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public void DownloadGSTR3B(object parameter,List<TransactionHeadListEntity> list,TransactionType transactionType,int month,int year,string filePath="")
        {
            try
            {
                // Only the directory of filePath is used; a bare file name or an empty path falls
                // back to the current directory.
                var d = string.IsNullOrEmpty(filePath) ? "" : Path.GetDirectoryName(filePath);
                if (string.IsNullOrEmpty(d))
                {
                    d = Directory.GetCurrentDirectory();
                }
                if (!Directory.Exists(d))
                {
                    Directory.CreateDirectory(d);
                }
                // Rows with no head are skipped along with those not marked for GST.
                var lstHeadList = list.Where(x => x.Head != null && x.Head.MarkForGST==true).ToList();
                // A credit note takes its value and tax off the month's supplies.
                Func<TransactionHeadListEntity, decimal> sign = x => x.Head.TransactionType == TransactionType.CreditNote ? -1 : 1;
                var itmTotal = lstHeadList.Sum(r => sign(r) * r.Head.TotalPrice);
                decimal itmTotalGST = 0, itmTotalSGST = 0, itmTotalCGST = 0;
                foreach (TransactionHeadListEntity head in lstHeadList)
                {
                    // Uses the partner's state code, and the head's own code when there is no
                    // partner or the partner's code is empty.
                    var stateCode = head.Partner != null ? head.Partner.StateCode : head.Head.StateCode;
                    if (string.IsNullOrEmpty(stateCode))
                    { 
                        stateCode = head.Head.StateCode;
                    }
                    // An empty state code is treated as in-state, so its tax goes to central and
                    // state.
                    if (!string.IsNullOrEmpty(stateCode) && stateCode != global::Common.CommonInfo.StoreStateCode)
                    {
                        itmTotalGST += sign(head) * head.Head.GST;
                    }
                    else
                    {
                        itmTotalCGST += sign(head) * head.Head.CGST;
                        itmTotalSGST += sign(head) * head.Head.SGST;
                    }
                }
                // For example, an in-state sale priced 118 with CGST 9 and SGST 9 gives txval 100,
                // camt 9 and samt 9.
                var newFile = JsonConvert.SerializeObject(new
                {
                    gstin = global::Common.CommonInfo.GstNumber,
                    ret_period = month.ToString("00") + year.ToString(),
                    txval = itmTotal - itmTotalGST - itmTotalCGST - itmTotalSGST,
                    iamt = Math.Round(itmTotalGST, 2),
                    camt = Math.Round(itmTotalCGST, 2),
                    samt = Math.Round(itmTotalSGST, 2),
                    // No cess is computed, as in the GSTR-1 figures.
                    csamt = 0
                }, Formatting.Indented);
                // The month is not padded here, so month 3 writes GSTR3B_3_ followed by the year,
                // and an existing file of that name is overwritten.
                File.WriteAllText(Path.Combine(d, $"GSTR3B_{month}_{year}.json"), newFile);
            }
            catch (Exception ex)
            {

                log.Error("GenerateGSTR3B-DownloadGSTR3B", ex);
            }
        }
    }
}
