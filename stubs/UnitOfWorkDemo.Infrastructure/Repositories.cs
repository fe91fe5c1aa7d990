// Stand-in for the licence and login sheets (Google Sheets, a licence server, not reachable). The licence
// server always refuses: no sheet can be read, so no key is found, and every row written (a new trial, a
// renewed licence, a login detail) is refused.
using GoogleSheetHelper.Models;

namespace UnitOfWorkDemo.Infrastructure.Repositories
{
    /// <summary>The sheets client.</summary>
    public class GoogleSheetsHelper
    {
        /// <summary>The rows of a sheet: none, as the server can't be reached.</summary>
        public List<T> ReadRows<T>(string spreadSheetId, string sheetName) => new List<T>();

        /// <summary>Appends the row, or overwrites row rowId: refused, as the server can't be reached.</summary>
        public bool WriteRow<T>(string spreadSheetId, string sheetName, T row, int? rowId = null) => false;
    }

    public interface IInventoryKeyRepository
    {
        string SheetName { get; set; }
        string SpreadSheetId { get; set; }
        InventoryKey Get(string key);
        /// <summary>The keys the device runs: exactMatch false also finds it among the devices of a key joined by '|'.</summary>
        List<InventoryKey> GetByDeviceId(string deviceId, bool exactMatch);
        InventoryKey GetByDeviceId(string deviceId, string key);
        bool Post(InventoryKey inventoryKey);
        bool Put(int rowId, InventoryKey inventoryKey);
    }

    public class InventoryKeyRepository : IInventoryKeyRepository
    {
        private readonly GoogleSheetsHelper _sheets;

        public InventoryKeyRepository(GoogleSheetsHelper sheets)
        {
            _sheets = sheets;
        }

        public string SheetName { get; set; }
        public string SpreadSheetId { get; set; }

        private List<InventoryKey> Rows() => _sheets.ReadRows<InventoryKey>(SpreadSheetId, SheetName);

        public InventoryKey Get(string key) => Rows().FirstOrDefault(x => x.KeyValue == key);

        public List<InventoryKey> GetByDeviceId(string deviceId, bool exactMatch)
        {
            return Rows().Where(x => exactMatch ? x.DeviceId == deviceId : (x.DeviceId ?? "").Split('|').Contains(deviceId)).ToList();
        }

        public InventoryKey GetByDeviceId(string deviceId, string key) => GetByDeviceId(deviceId, false).FirstOrDefault(x => x.KeyValue == key);

        public bool Post(InventoryKey inventoryKey) => _sheets.WriteRow(SpreadSheetId, SheetName, inventoryKey);

        public bool Put(int rowId, InventoryKey inventoryKey) => _sheets.WriteRow(SpreadSheetId, SheetName, inventoryKey, rowId);
    }

    public interface ILoginDetailRepository
    {
        LoginDetail Get(string companyName);
        bool Post(LoginDetail loginDetail);
        Task<bool> PostAsync(LoginDetail loginDetail);
        Task<bool> PutAsync(int rowId, LoginDetail loginDetail);
    }

    public class LoginDetailRepository : ILoginDetailRepository
    {
        private const string SheetName = "LoginDetail";
        private readonly GoogleSheetsHelper _sheets;

        public LoginDetailRepository(GoogleSheetsHelper sheets)
        {
            _sheets = sheets;
        }

        public LoginDetail Get(string companyName) => _sheets.ReadRows<LoginDetail>(null, SheetName).FirstOrDefault(x => x.CompanyName == companyName);

        public bool Post(LoginDetail loginDetail) => _sheets.WriteRow(null, SheetName, loginDetail);

        public Task<bool> PostAsync(LoginDetail loginDetail) => Task.FromResult(Post(loginDetail));

        public Task<bool> PutAsync(int rowId, LoginDetail loginDetail) => Task.FromResult(_sheets.WriteRow(null, SheetName, loginDetail, rowId));
    }
}
