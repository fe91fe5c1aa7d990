/*
 * Drives the GSTR-3B API against the shared local GST server and checks the one-month date range
 * of the GSTR-1 screen helper. The API test reads back the last request of each action from the
 * server's store, so it needs the collection fixture that starts that server.
 */
using GSTRAPI;
using GSTRAPI.GSTR3B;
using TelveVex.GSTR1;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// The GSTR-3B screen's reset and proceed, through the API it calls, against the provider's stand-in.
    /// </summary>
    [Collection("GstServer")]
    public class GstReturnScreenTests
    {
        private readonly GstServerFixture _server;

        public GstReturnScreenTests(GstServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void GSTR3B_reset_and_proceed_send_the_return_period()
        {
            IGSTR3BAPI api = new GSTR3BAPI(new FileConfigGst(), null, null);

            api.ResetGSTR3B(6, 2025).Wait();
            // The two calls use different months, so each ret_period can only come from its own
            // call: month 6 gives "062025" and month 9 gives "092025".
            api.ProceedToFileGSTR3B(9, 2025).Wait();

            var reset = _server.Store.Returns.Last(x => x.Form == "gstr3b" && x.Action == "reset").Body;
            var proceed = _server.Store.Returns.Last(x => x.Form == "gstr3b" && x.Action == "proceed").Body;
            Assert.Equal(("27AAPFU0939F1ZV", "062025"), ((string)reset["gstin"], (string)reset["ret_period"]));
            Assert.Equal("092025", (string)proceed["ret_period"]);
        }

        [Fact]
        public void February_of_a_financial_year_takes_every_day_of_its_own_calendar_year()
        {
            var helper = new GSTR1ViewModelHelper();

            // February of a financial year lies in its second calendar year. 2023-24 gives
            // February 2024, which ends on the 29th, and 2024-25 gives February 2025, which ends
            // on the 28th.
            helper.SelectSingleMonth("2023-24", "February", out DateTime from, out DateTime to);
            Assert.Equal((new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)), (from.Date, to.Date));
            helper.SelectSingleMonth("2024-25", "February", out from, out to);
            Assert.Equal((new DateTime(2025, 2, 1), new DateTime(2025, 2, 28)), (from.Date, to.Date));
        }
    }
}
