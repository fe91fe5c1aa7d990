// Stand-in for the licence and login sheets (Google Sheets, a licence server, not reachable): the rows the
// program reads and writes there, one property per column it uses.
namespace GoogleSheetHelper.Models
{
    /// <summary>A licence or trial key row of the "InventoryKey" or "Trial" sheet.</summary>
    public class InventoryKey
    {
        public int RowId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string KeyValue { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>The name of a CommonLib.SoftwareType member.</summary>
        public string SoftwareType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime InstallationDate { get; set; }
        public bool IsPaymentReceived { get; set; }
        public string AgentId { get; set; }
        /// <summary>The devices that run the key, joined by '|'.</summary>
        public string DeviceId { get; set; }
        public string GoogleDriveFileId { get; set; }
        public string GoogleDriveFolderId { get; set; }
    }

    /// <summary>A company's last access, one row per company.</summary>
    public class LoginDetail
    {
        public int RowId { get; set; }
        public string CompanyName { get; set; }
        public string Mobile { get; set; }
        public string DeviceId { get; set; }
        public DateTime LastTimeAccess { get; set; }
    }
}
