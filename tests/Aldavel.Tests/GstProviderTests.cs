using System.Net.Http.Json;
using Common;
using CommonLib;
using GSTRAPI;
using GSTRAPI.EWayBill;
using GSTRAPI.GSTIN;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>E-way bills, HSN descriptions and GSTIN search against the provider's stand-in, as the e-way bill and party screens call them.</summary>
    [Collection("GstServer")]
    public class GstProviderTests
    {
        private readonly GstServerFixture server;
        private readonly FileConfigGst fileConfigGst = new FileConfigGst();
        private readonly AuthenticationAPIMaster authentication;

        public GstProviderTests(GstServerFixture server)
        {
            this.server = server;
            // Authentication reads its settings from the fixture's system folder.
            authentication = new AuthenticationAPIMaster(fileConfigGst, new FileConfig { SystemFilePath = server.SystemFolder });
            // The password is static. It is set in the constructor, and xUnit builds a new
            // instance per test, so the "wrong" one set below does not leak into the next test.
            CommonInfo.GSPPasswordForEWayBill = GstServerFixture.GspPassword;
        }

        /// <summary>
        /// This is an interstate bill from state 27 to 29, so it carries IGST only: 10000 taxable +
        /// 500 IGST at 5% = 10500.
        /// </summary>
        private static EWayBill Bill(string docNo) => new EWayBill
        {
            supplyType = "O", subSupplyType = "1", docType = "INV", docNo = docNo, docDate = "05/03/2025",
            fromGstin = CommonInfo.GstNumber, fromTrdName = "Store", fromStateCode = 27, actFromStateCode = 27,
            toGstin = "29AABCU9603R1ZJ", toTrdName = "Buyer Traders", toStateCode = 29, actToStateCode = 29,
            transactionType = 1, totalValue = 10000, igstValue = 500, totInvValue = 10500,
            transMode = "1", transDistance = "350", vehicleNo = "MH12AB1234", vehicleType = "R",
            itemList = new[] { new ItemList { productName = "Rice", hsnCode = 1006, quantity = 10, qtyUnit = "KGS", igstRate = 5, taxableAmount = 10000 } },
        };

        [Fact]
        public void The_net_check_asks_the_address_the_settings_name()
        {
            Assert.True(CommonFunc.CheckNet());
        }

        [Fact]
        public void EWayBill_is_generated_read_back_and_cancelled()
        {
            var eWayBillUsingMaster = new EWayBillUsingMaster(fileConfigGst, authentication);

            var generated = eWayBillUsingMaster.ewaybill(Bill("INV-7"), false).Result;

            Assert.Equal("1", generated.status_cd);
            var read = eWayBillUsingMaster.GetEwayBillBy(generated.Data.EwayBillNo).Result;
            Assert.Equal("1", read.status_cd);
            // The number comes back as a string on generation and as a long on read.
            Assert.Equal(long.Parse(generated.Data.EwayBillNo), read.Data.ewbNo);
            Assert.Equal("INV-7", read.Data.docNo);
            Assert.Equal(1, read.Data.transactionType);
            Assert.Equal(10500m, read.Data.totInvValue);
            Assert.Equal(1006, Assert.Single(read.Data.ItemList).hsnCode);
            var vehicle = Assert.Single(read.Data.VehiclListDetails);
            // The vehicle list keeps the number, mode and from-state given in the bill.
            Assert.Equal(("MH12AB1234", "1", 27), (vehicle.vehicleNo, vehicle.transMode, vehicle.fromState));

            var cancelled = eWayBillUsingMaster.CancelEwaybill(read.Data.ewbNo).Result;

            Assert.Equal("1", cancelled.status_cd);
            Assert.Equal(generated.Data.EwayBillNo, cancelled.Data.ewayBillNo);
            // After cancelling, the bill is still readable, but its status is "CNL".
            Assert.Equal("CNL", eWayBillUsingMaster.GetEwayBillBy(generated.Data.EwayBillNo).Result.Data.status);
        }

        [Fact]
        public void A_refused_sign_in_comes_back_as_the_error_and_no_bill_is_made()
        {
            CommonInfo.GSPPasswordForEWayBill = "wrong";
            var eWayBillUsingMaster = new EWayBillUsingMaster(fileConfigGst, authentication);

            var response = eWayBillUsingMaster.ewaybill(Bill("INV-8"), false).Result;

            Assert.Equal("0", response.status_cd);
            Assert.Null(response.Data);
            Assert.Contains("Invalid client or user credentials", response.Error.Message);
            // The store holds no INV-8, so the refused sign-in made no bill at all.
            Assert.DoesNotContain(server.Store.EWayBills.Values, b => (string)b["docNo"] == "INV-8");
        }

        [Fact]
        public void HSN_description_comes_for_the_code()
        {
            var hsnDetail = new HSNDetail(fileConfigGst, authentication);

            var response = hsnDetail.GetHSNDescription("10061010");

            Assert.Equal("1", response.status_cd);
            Assert.Equal("10061010", response.Data.hsnCode);
            Assert.Equal("Rice", response.Data.hsnDesc);
        }

        [Fact]
        public void GSTIN_search_gives_the_trade_name_and_address()
        {
            using (var client = new HttpClient())
            {
                client.PostAsJsonAsync($"http://127.0.0.1:{server.Port}/gstin", new
                {
                    gstin = "29AABCU9603R1ZJ", tradeNam = "Buyer Traders", sts = "Active",
                    PRADR = new { addr = new { bno = "12", st = "MG Road", loc = "Bengaluru", pncd = "560001", stcd = "Karnataka" } },
                }).Result.EnsureSuccessStatusCode();
            }

            GSTUserModel user = new GSTINSearch(fileConfigGst).GetGSTUserDetail("29AABCU9603R1ZJ");

            Assert.Equal("Buyer Traders", user.tradeNam);
            Assert.Equal(("MG Road", "560001"), (user.PRADR.addr.st, user.PRADR.addr.pncd));
            // A GSTIN that was never posted comes back as null, not as an empty user.
            Assert.Null(new GSTINSearch(fileConfigGst).GetGSTUserDetail("07AAACB1234C1ZH"));
        }
    }
}
