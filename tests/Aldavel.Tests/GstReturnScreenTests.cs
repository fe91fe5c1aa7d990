using GSTRAPI;
using GSTRAPI.GSTR3B;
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
            api.ProceedToFileGSTR3B(9, 2025).Wait();

            var reset = _server.Store.Returns.Last(x => x.Form == "gstr3b" && x.Action == "reset").Body;
            var proceed = _server.Store.Returns.Last(x => x.Form == "gstr3b" && x.Action == "proceed").Body;
            Assert.Equal(("27AAPFU0939F1ZV", "062025"), ((string)reset["gstin"], (string)reset["ret_period"]));
            Assert.Equal("092025", (string)proceed["ret_period"]);
        }
    }
}
