using Html2Pdf;
using System;
using System.Diagnostics;

namespace Aldavel.ViewModel
{
    /// <summary>
    /// Opens a page or a generated file in Chrome, the browser Html2Pdf prints with. False when no
    /// browser is found or it does not start; the callers then open the file with the system's handler.
    /// </summary>
    public static class ChromeLauncher
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ChromeLauncher));

        public static bool OpenLink(string url)
        {
            string chromePath = HtmlToPDFUsingChromeHeadLess.GetChromeInstallationPath();
            if (string.IsNullOrEmpty(chromePath)) return false;
            try
            {
                Process.Start(new ProcessStartInfo(chromePath, "\"" + url + "\"") { UseShellExecute = false });
                return true;
            }
            catch (Exception ex)
            {
                log.Error("OpenLink " + url, ex);
                return false;
            }
        }
    }
}
