/*
 * Contract for the values FileConfig resolves. SystemFilePath is the only settable member, so the
 * BackupFilePath and ReportFolderPath setters are reachable only through FileConfig itself.
 */
namespace CommonLib
{
    public interface IFileConfig
    {
        public string BaseUrlAPI { get; }
        public string BackupFilePath { get; }
        public string FileName { get; }
        public string SystemFilePath { get; set; }
        public string ReportFolderPath { get; }
        public string MySqlConnectionString { get; } 
        public string DatabaseName { get; }
        public string IsMultiUser { get; }
    }
}
