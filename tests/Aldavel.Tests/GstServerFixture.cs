/*
 * Starts one local GST server for the GstServer collection and points the program's settings at
 * it. The constructor picks a free loopback port and builds the server with client credentials and
 * users taken from app settings. It then rewrites the URL settings in the executable's config and
 * refreshes them, so later reads see that port. Dispose stops the server and removes its temporary
 * folder.
 */
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Common;
using GspServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// The GST provider's stand-in on a free port of 127.0.0.1, configured with the client, e-mail
    /// and token of the settings, and the settings' server addresses pointed at it.
    /// </summary>
    public sealed class GstServerFixture : IDisposable
    {
        public const string GspUser = "gspuser", GspPassword = "gsppassword";
        public GspStore Store { get; } = new GspStore();
        public string SystemFolder { get; } = Directory.CreateTempSubdirectory().FullName;
        public int Port { get; }
        private readonly WebApplication app;

        public GstServerFixture()
        {
            // Binding to port 0 lets the system choose a free port, which is read back from the
            // endpoint. The listener is stopped so the server can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var settings = ConfigurationManager.AppSettings;
            // Two users are registered: the fixed GSP user that CommonInfo receives below, and the
            // HSN-detail user from settings.
            app = GspServer.Program.Build(new[] { Port.ToString(), "--ClientId=" + settings["APIKey"],
                "--ClientSecret=" + settings["SecretKey"], "--Email=" + settings["EWayBillAuthenticationEmail"],
                "--AccessToken=" + settings["AccessTokenFyn"], $"--Users:{GspUser}={GspPassword}",
                $"--Users:{settings["UserIDForHSNDetail"]}={settings["PasswordForHSNDetail"]}" }, Store);
            app.StartAsync().GetAwaiter().GetResult();
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var key in new[] { "BaseUrl", "BaseURLFynamics", "PublicIPAddressUrl", "CheckNetUrl" })
                config.AppSettings.Settings[key].Value = Regex.Replace(config.AppSettings.Settings[key].Value, @"127\.0\.0\.1:\d+", "127.0.0.1:" + Port);
            config.Save();
            // Without the refresh, ConfigurationManager would keep returning the values it had
            // already read.
            ConfigurationManager.RefreshSection("appSettings");
            CommonInfo.GstNumber = "27AAPFU0939F1ZV";
            CommonInfo.GSPUserNameForEWayBill = GspUser;
            CommonInfo.GSPPasswordForEWayBill = GspPassword;
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(SystemFolder, true);
        }
    }

    /// <summary>
    /// Every test class in the GstServer collection shares one fixture instance, and xUnit runs
    /// those classes one after another.
    /// </summary>
    [CollectionDefinition("GstServer")]
    public class GstServerCollection : ICollectionFixture<GstServerFixture>
    {
    }
}
