/*
 * Tests two services the party and product screens call. The pincode look-up runs against a local
 * PincodeServer on a free port, with the configured URL pointed at that port and restored
 * afterwards. The Excel reader is fed a workbook written by WriteExcelUsingNPOI, so its columns
 * can be found by their header names.
 */
using System.Configuration;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using QuaraLix;
using WriteExcel;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>What the party and product screens rest on: the pincode look-up and the Excel import.</summary>
    public class PartyAndProductScreenTests
    {
        [Fact]
        public async Task Pincode_lookup_gives_the_state_or_tells_an_invalid_code()
        {
            int port = FreePort();
            var server = PincodeServer.Program.Build(new[] { port.ToString() });
            await server.StartAsync();
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string saved = config.AppSettings.Settings["PincodeApiUrl"].Value;
            // Only the "5095" in the saved URL is replaced with the free port; the rest of the
            // configured address stays as it is.
            config.AppSettings.Settings["PincodeApiUrl"].Value = saved.Replace("5095", port.ToString());
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            try
            {
                string state = await PincodeService.GetStateFromPincode("682001");
                Assert.Equal("Kerala", state);
                Assert.Equal("32", CommonLib.CommonFunc.GetStateCodeByName(state));
                // An unknown code yields the text Invalid Pincode as the returned state.
                Assert.Equal("Invalid Pincode", await PincodeService.GetStateFromPincode("123456"));
            }
            finally
            {
                // The server is stopped and the saved URL put back even when an assertion fails.
                await server.StopAsync();
                config.AppSettings.Settings["PincodeApiUrl"].Value = saved;
                config.Save();
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        [Fact]
        public void Import_reads_an_exported_sheet_by_its_header_names()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            var rows = new StringBuilder();
            // Cells are joined by the separator token and rows end with "\r". The empty cell
            // between the tokens is the Phone column.
            rows.Append("ADD[~COMMA~]Ravi Traders[~COMMA~][~COMMA~]682001\r");
            rows.Append("MODIFY[~COMMA~]Anu Stores[~COMMA~]9876543210[~COMMA~]403001\r");
            try
            {
                new WriteExcelUsingNPOI().CreateFormattedExcel(file, new List<string> { "Action", "Name", "Phone", "Pincode" }, rows);

                DataTable table = ExcelReader.ReadExcel.ReadExcelFiles(file);

                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("Ravi Traders", table.Rows[0]["Name"]);
                // An empty cell reads back as DBNull, not as an empty string.
                Assert.Equal(DBNull.Value, table.Rows[0]["Phone"]);
                Assert.Equal("403001", table.Rows[1]["Pincode"]);
                // Columns can also be read by position; the first one is Action.
                Assert.Equal("MODIFY", table.Rows[1][0]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static int FreePort()
        {
            // Port 0 asks the system for any free port. The listener is stopped at once so the
            // pincode server can bind that number.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
