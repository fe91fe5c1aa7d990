/*
 * Converts an HTML file into a PDF file by one of three routes: SelectPdf rendering of the file's
 * text, a headless Chrome launch with print-to-pdf, or a ChromeDriver session that calls the
 * DevTools Page.printToPDF command. The headless route first finds Chrome through the Windows
 * Registry or the ChromePath app setting. It then fills the Permission.bat template with the
 * machine user and that path, runs the resulting script through cmd, and only then starts the
 * browser. Results are reported as a bool and through log4net and the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using SelectPdf;
using CommonLib;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Configuration;

namespace Html2Pdf
{
    public class GeneratePdf
    {
        public void GenerateToPdf(string htmlPath, string pdfPath)
        {
            var htmlCode = System.IO.File.ReadAllText(htmlPath);
            // Placeholder words in the file become angle brackets before rendering, so
            // "StrTagpEndTag" turns into "<p>".
            htmlCode = htmlCode.Replace("StrTag", "<").Replace("EndTag", ">");
           
            HtmlToPdf htmlToPdf = new HtmlToPdf();
            PdfDocument pdfDoc = htmlToPdf.ConvertHtmlString(htmlCode);
            
            // The bytes are taken before Close releases the document and are written to disk
            // afterwards.
            byte[] pdf = pdfDoc.Save();
            // close pdf document
            pdfDoc.Close();
            ByteArrayToFile(pdfPath, pdf);

        }
        /// <summary>
        /// FileMode.Create truncates an existing file. Any exception is printed to the console and
        /// turned into false instead of propagating.
        /// </summary>
        public bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception caught in process: {0}", ex);
                return false;
            }
        }

    }
    public class HtmlToPDFUsingChromeHeadLess
    {
        private IFileConfig _fileConfig;
        /// <summary>
        /// The logger is named after the declaring type, found through reflection at construction.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The shipped template sits in the application base directory and is read again on every
        /// headless conversion.
        /// </summary>
        string permissionFilePath = AppDomain.CurrentDomain.BaseDirectory + "Permission.bat";
        public HtmlToPDFUsingChromeHeadLess()
        {
            _fileConfig = new FileConfig();
        }
        /// <summary>
        /// Steps run in a fixed order: locate Chrome, run the permission script, then launch the
        /// browser. The method returns true only when Chrome exits with code 0.
        /// </summary>
        public bool ConvertHtmlToPDF(string htmlPath, string pdfPath)
        {
            try
            {
                string chromePath = GetChromeInstallationPath();
                RunBatchFile(EditPermissionFile());
                // Both paths are quoted so that paths with spaces stay single arguments, and
                // Chrome writes the PDF straight to pdfPath.
                string chromeArgs = $"--headless=new  --disable-gpu --no-pdf-header-footer --print-to-pdf=\"{pdfPath}\" \"{htmlPath}\"";
                // Chromium's sandbox refuses to start as root.
                if (!OperatingSystem.IsWindows() && Environment.IsPrivilegedProcess)
                {
                    chromeArgs = "--no-sandbox " + chromeArgs;
                }

                Process chromeProcess = new Process();
                chromeProcess.StartInfo.FileName = chromePath;
                chromeProcess.StartInfo.Arguments = chromeArgs;
                chromeProcess.StartInfo.UseShellExecute = false;
                chromeProcess.StartInfo.RedirectStandardOutput = true;
                chromeProcess.StartInfo.RedirectStandardError = true;

                chromeProcess.Start();
                // Both pipes are read while the browser runs, so a full pipe cannot block it.
                var errorOutput = chromeProcess.StandardError.ReadToEndAsync();
                // Standard output is drained and discarded; only standard error is kept, for the
                // failure log.
                chromeProcess.StandardOutput.ReadToEnd();
                chromeProcess.WaitForExit();

                // Success is judged by the exit code alone; the existence of the output file is
                // not checked.
                if (chromeProcess.ExitCode == 0)
                {
                    log.Info("PDF created successfully at: " + pdfPath);
                    Console.WriteLine("PDF created successfully at: " + pdfPath);
                    return true;
                }
                log.Info("Failed to create PDF. Check the error output for more details.");
                // Standard error is logged only on failure.
                log.Error(errorOutput.Result);
                Console.WriteLine("Failed to create PDF. Check the error output for more details.");
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the script run or the launch all end here as false,
                // with only their message logged.
                log.Error("An error occurred: " + ex.Message);
                Console.WriteLine("An error occurred: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This route reads the HTML itself and uses neither the Registry lookup nor the permission
        /// script. Its exceptions reach the caller.
        /// </summary>
        public bool ConvertHtmlToPDFUsingUI(string htmlPath, string pdfPath)
        {
            var htmlCode = System.IO.File.ReadAllText(htmlPath);

            // Base64 keeps characters such as # and % in the HTML from being read as URL syntax
            // inside the data URL.
            var inlineEncodedStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(htmlCode));


            // The driver executable is expected in a ChromeDriver folder under the application
            // base directory.
            string chromedriverPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChromeDriver\\chromedriver.exe");

            var options = new ChromeOptions();
            options.AddArguments(new List<string>() { "no-sandbox", "headless", "disable-gpu" });

            using (var driver = new ChromeDriver(chromedriverPath, options))
            {
                driver.Navigate().GoToUrl("data:text/html;base64," + inlineEncodedStr);

                // Page.printToPDF takes paper sizes in inches: 210 mm / 25.4 ≈ 8.2677 and 297 mm /
                // 25.4 ≈ 11.6929, which is A4.
                Dictionary<string, object> pdfPrintOptions = new Dictionary<string, object>
                {
                    { "paperWidth", 8.267716535433072 },
                    { "paperHeight", 11.692913385826772 }
                };

                var printToPdfResult = driver.ExecuteCdpCommand("Page.printToPDF", pdfPrintOptions);

                // The command result holds the PDF as a base64 string under "data".
                var data = (printToPdfResult as Dictionary<string, object>)["data"] as string;
                byte[] byteArray = Convert.FromBase64String(data);
                using (var fs = new FileStream(pdfPath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                }
                return true;
            }
        }

        public static string? GetChromeInstallationPath()
        {
            // Reads the default value of the ChromeHTML open command. That value is a command line
            // whose first part is the quoted executable path. Only Windows has a Registry.
            string? chromePath = !OperatingSystem.IsWindows() ? null : Registry.GetValue(
                @"HKEY_CLASSES_ROOT\ChromeHTML\shell\open\command",
                null, null) as string;

            if (chromePath != null)
            {
                // Chrome's installation path is in the quotes
                string[] parts = chromePath.Split('\"');
                // A value like "\"C:\\x\\chrome.exe\" %1" splits on quotes into "", the path and "
                // %1", so index 1 is the executable. With fewer than two parts the path becomes
                // null.
                chromePath = parts.Length >= 2 ? parts[1] : null;
            }

            // Where the Registry names no browser, the ChromePath setting does.
            return chromePath ?? ConfigurationManager.AppSettings["ChromePath"];
        }

        /// <summary>
        /// Returns the script to run: the edited copy, or the shipped one when nothing was filled in.
        /// </summary>
        private string EditPermissionFile()
        {
            // Read the content of the existing file
            string existingContent = File.ReadAllText(permissionFilePath);
            string machineUser = Environment.MachineName + '\\' + Environment.UserName;
            string modifiedContent = existingContent;
            string chromePath = GetChromeInstallationPath();
            if (modifiedContent.Contains("[USER]"))
            {
                modifiedContent = modifiedContent.Replace("[USER]", machineUser);
            }
            if (modifiedContent.Contains("[PATH]"))
            {
                // If no Chrome path was found, chromePath is null, and Replace then removes the
                // placeholder.
                modifiedContent = modifiedContent.Replace("[PATH]", chromePath);
            }
            var targetPath = _fileConfig.SystemFilePath + '\\' + Path.GetFileName(permissionFilePath);
            // A copy is written only when a placeholder was replaced, so the shipped template
            // keeps its placeholders for later calls.
            if (modifiedContent != existingContent)
            {
                // Any earlier copy at the target path is overwritten.
                File.WriteAllText(targetPath, modifiedContent);
                return targetPath;
            }
            return permissionFilePath;
        }

        private void RunBatchFile(string batchFilePath)
        {
            // Create a new process
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.CreateNoWindow = true;
            processInfo.FileName = "cmd.exe";
            processInfo.Verb = "runas"; // This is to run as administrator
            // /C makes cmd run the script and then exit; the quotes keep a path with spaces
            // intact.
            processInfo.Arguments = "/C \"" + batchFilePath + "\"";

            try
            {
                // Run the process with elevated privileges (as administrator)
                processInfo.FileName = "cmd.exe";

                processInfo.Verb = "runas";

                Process process = new Process { StartInfo = processInfo };
                process.Start();
                // Waiting here lets the script finish before ConvertHtmlToPDF starts Chrome.
                process.WaitForExit();
            }
            catch (Exception)
            {
            }
        }

    }
}
