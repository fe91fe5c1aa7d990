// Stand-in for SelectPdf.HtmlToPdf (package Select.HtmlToPdf.NetCore, not served): converts an HTML string to a
// PDF by handing it on to headless chromium, found through the ChromePath setting or on the PATH.
using System.Configuration;
using System.Diagnostics;

namespace SelectPdf
{
    public class HtmlToPdf
    {
        public PdfDocument ConvertHtmlString(string htmlString)
        {
            string folder = Directory.CreateTempSubdirectory("htmltopdf").FullName;
            try
            {
                string htmlPath = Path.Combine(folder, "page.html");
                string pdfPath = Path.Combine(folder, "page.pdf");
                File.WriteAllText(htmlPath, htmlString);
                var browser = new ProcessStartInfo(ConfigurationManager.AppSettings["ChromePath"] ?? "chromium");
                browser.ArgumentList.Add("--headless=new");
                browser.ArgumentList.Add("--disable-gpu");
                browser.ArgumentList.Add("--no-pdf-header-footer");
                // Chromium's sandbox refuses to start as root.
                if (!OperatingSystem.IsWindows() && Environment.IsPrivilegedProcess)
                {
                    browser.ArgumentList.Add("--no-sandbox");
                }
                browser.ArgumentList.Add("--user-data-dir=" + Path.Combine(folder, "profile"));
                browser.ArgumentList.Add("--print-to-pdf=" + pdfPath);
                browser.ArgumentList.Add(htmlPath);
                using (Process process = Process.Start(browser))
                {
                    process.WaitForExit();
                }
                if (!File.Exists(pdfPath))
                {
                    throw new InvalidOperationException("The browser wrote no PDF for the page.");
                }
                return new PdfDocument(File.ReadAllBytes(pdfPath));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
