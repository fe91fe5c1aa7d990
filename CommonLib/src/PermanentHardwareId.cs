/*
 * Produces a machine identifier in one of two ways. GetPermanentHardwareId runs GetHardwareId.bat
 * from the application base directory and returns its trimmed standard output.
 * GetPermanentHardwareId_Old reads BIOS, baseboard, processor and physical media identifiers
 * through WMI and hashes them together. Both return an empty string instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using log4net;

public class PermanentHardwareId
{
    /// <summary>
    /// Logger named after this class; only the WMI path writes to it.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public static string GetPermanentHardwareId()
    {
        try
        {
            string batchFilePath = AppDomain.CurrentDomain.BaseDirectory + "GetHardwareId.bat";
            // A missing batch file throws here and so ends in the catch below, which gives an
            // empty string.
            if (string.IsNullOrWhiteSpace(batchFilePath) || !System.IO.File.Exists(batchFilePath))
                throw new ArgumentException("Batch file path is required.");

            // Redirecting both streams requires UseShellExecute to be false; CreateNoWindow keeps
            // a console from appearing.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = batchFilePath,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using (Process process = new Process())
            {
                process.StartInfo = psi;
                process.Start();

                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                // Any text on standard error counts as failure, even if standard output held an
                // identifier.
                if (!string.IsNullOrWhiteSpace(error))
                    throw new Exception("Batch file error: " + error);

                return output.Trim();
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
    public static string GetPermanentHardwareId_Old()
    {
        try
        {
            string[] identifiers =
            {
                GetWmi("Win32_BIOS", "SerialNumber"),
                GetWmi("Win32_BaseBoard", "SerialNumber"),
                GetWmi("Win32_Processor", "ProcessorId"),
                GetWmi("Win32_PhysicalMedia", "SerialNumber")
            };


            // Blank values are dropped before joining. If only the BIOS serial ABC and processor
            // id XYZ are read, the raw string is ABC_XYZ, so which sources answer changes the
            // hash.
            string rawString = string.Join("_", identifiers.Where(s => !string.IsNullOrWhiteSpace(s)));
            if (string.IsNullOrEmpty(rawString))
                throw new Exception("Unable to read hardware identifiers.");

            using (var sha = SHA256.Create())
            {
                var bytes = Encoding.UTF8.GetBytes(rawString);
                // The SHA-256 digest is written as 64 lowercase hex characters.
                return string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("x2")));
            }
        }
        catch (Exception ex)
        {
            log.Error(ex.Message + " " + ex.StackTrace);
            return string.Empty;
        }
    }

    private static string GetWmi(string wmiClass, string property)
    {
        try
        {
            // Returns the first non-blank value across all instances of the class, trimmed. Any
            // WMI error gives an empty string.
            using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}"))
            {
                foreach (var mo in searcher.Get())
                {
                    var val = mo[property]?.ToString();
                    if (!string.IsNullOrWhiteSpace(val))
                        return val.Trim();
                }
            }
        }
        catch { }
        return string.Empty;
    }


}
