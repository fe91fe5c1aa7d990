/*
 * Builds a GSTR-3B file from an in-memory sales list and checks the tax split it writes. The Sale
 * helper makes each list entry from a head and an optional party. The test sets the static company
 * GSTIN and state before it calls the generator.
 */
using Common;
using CommonLib;
using EntityLayer;
using GSTRAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The GSTR-3B file the sales report download writes: the month's GST sales less its credit notes.</summary>
    [Collection("GstServer")]
    public class GstReturnsTests
    {
        /// <summary>
        /// Every head is dated 10 March 2025. A null partnerState gives an entry with no party, so
        /// only the head's state code is left to decide the supply.
        /// </summary>
        private static TransactionHeadListEntity Sale(string receipt, decimal total, decimal gst, decimal cgst, decimal sgst,
            string partnerState, string headState, bool markForGST = true, TransactionType type = TransactionType.Sale) =>
            new TransactionHeadListEntity(new TransactionHeadEntity
            {
                Id = receipt, ReceiptNumber = receipt, TransactionType = type, Date = new DateTime(2025, 3, 10),
                TotalPrice = total, GST = gst, CGST = cgst, SGST = sgst, StateCode = headState, MarkForGST = markForGST,
            }, partnerState == null ? null : new PartnerEntity { Id = "P-" + receipt, StateCode = partnerState });

        [Fact]
        public void GSTR3B_file_splits_interstate_and_local_tax_of_the_GST_sales_less_credit_notes()
        {
            CommonInfo.GstNumber = "27AAPFU0939F1ZV";
            CommonInfo.StoreStateCode = "27";
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Expected figures: txval 2500 = (1180-180) + (2360-360) - (590-90). iamt 270 is S2's
            // 360 less C1's 90, both outside state 27. camt and samt are 90 each from S1, whose
            // party state 27 counts as local although its head says 29. S3 adds nothing because it
            // is not marked for GST.
            var list = new List<TransactionHeadListEntity>
            {
                Sale("S1", 1180, 180, 90, 90, "27", "29"),
                Sale("S2", 2360, 360, 0, 0, null, "29"),
                Sale("S3", 500, 0, 0, 0, "27", "27", markForGST: false),
                Sale("C1", 590, 90, 0, 0, "29", "29", type: TransactionType.CreditNote),
            };
            try
            {
                new GenerateGSTR3B().DownloadGSTR3B(null, list, TransactionType.Sale, 3, 2025, Path.Combine(folder, "Sale_Report_JSON.json"));

                // The file name carries month and year without padding and lands in the folder of
                // the path passed in. Its ret_period pads the month, giving "032025".
                var file = JObject.Parse(File.ReadAllText(Path.Combine(folder, "GSTR3B_3_2025.json")));
                Assert.Equal("27AAPFU0939F1ZV", (string)file["gstin"]);
                Assert.Equal("032025", (string)file["ret_period"]);
                Assert.Equal(2500m, (decimal)file["txval"]);
                Assert.Equal((270m, 90m, 90m, 0m), ((decimal)file["iamt"], (decimal)file["camt"], (decimal)file["samt"], (decimal)file["csamt"]));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
