using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Common;
using CommonLib;
using QuaraLix;
using UnitOfWorkDemo.Core.Models.Renew;
using UnitOfWorkDemo.Infrastructure.Repositories;

namespace BusinessLayer
{
    /// <summary>
    /// The licence of this machine, kept in the expire settings file: one "Name=value" line each for
    /// StartDate, SoftwareType, Key, Mobile and IsPaymentReceived, and a seal of those lines made with this
    /// machine's PermanentHardwareId. A trial runs Constant.TrialVersionDuration days from its start date, the
    /// other types Constant.LicensedVersionDuration days. No file, a file whose seal does not match this
    /// machine, or a start date after the day asked about means no licence, so expired.
    /// </summary>
    public class ExpireUsnigFile : IExpire
    {
        private const string DATE_FORMAT = "yyyy-MM-dd";
        private const string SEAL = "Seal=";
        private static readonly Lazy<string> MachineId = new(PermanentHardwareId.GetPermanentHardwareId);
        private readonly IInventoryKeyRepository _inventoryKeyRepository;
        private readonly SheetDetail _sheetDetail;

        public ExpireUsnigFile(IInventoryKeyRepository inventoryKeyRepository, SheetDetail sheetDetail)
        {
            _inventoryKeyRepository = inventoryKeyRepository;
            _sheetDetail = sheetDetail;
            IsExpired(DateTime.Now);
        }

        public SoftwareType SoftwareType { get; set; }
        public bool IsPaymentReceived { get; set; }
        public string Key { get; set; }
        public DateTime StartDate { get; set; }
        public string Mobile { get; set; }
        public int RemainingDays { get; set; }

        /// <summary>
        /// The path of the expire settings file.
        /// </summary>
        public string _settingFile => CommonInfo.SETTING_FILE_PATH;

        /// <summary>
        /// The name of the expire settings file.
        /// </summary>
        public string ExpireFile => Constant.ICWIN_FILE_NAME;

        public bool CheckNet() => CommonFunc.CheckNet();

        /// <summary>
        /// Reads the file again and counts the days left on currentDate.
        /// </summary>
        public bool IsExpired(DateTime currentDate)
        {
            var settings = ReadSettings(_settingFile);
            if (settings == null || settings.GetValueOrDefault("Seal") != Seal(File.ReadAllLines(_settingFile).Where(x => !x.StartsWith(SEAL))))
            {
                RemainingDays = 0;
                return true;
            }
            StartDate = DateTime.ParseExact(settings["StartDate"], DATE_FORMAT, CultureInfo.InvariantCulture);
            SoftwareType = Enum.Parse<SoftwareType>(settings["SoftwareType"]);
            Key = settings.GetValueOrDefault("Key");
            Mobile = settings.GetValueOrDefault("Mobile");
            IsPaymentReceived = settings.GetValueOrDefault("IsPaymentReceived") == bool.TrueString;
            int duration = SoftwareType == SoftwareType.Trial ? Constant.TrialVersionDuration : Constant.LicensedVersionDuration;
            RemainingDays = StartDate.Date > currentDate.Date ? 0 : duration - (currentDate.Date - StartDate.Date).Days;
            return RemainingDays <= 0;
        }

        /// <summary>
        /// Expired, or the file holds another key than the one asked about.
        /// </summary>
        public bool IsExpired(ExpirePost expirePost, DateTime currentDate)
        {
            return IsExpired(currentDate) || expirePost.Key != Key;
        }

        /// <summary>
        /// Asks the licence sheet: expired unless it holds the key with an end date not yet past.
        /// </summary>
        public bool IsExpireCheckServer(DateTime currentDate, string key)
        {
            _inventoryKeyRepository.SheetName = _sheetDetail.LicenseSheetName;
            _inventoryKeyRepository.SpreadSheetId = _sheetDetail.SheetId;
            var inventoryKey = _inventoryKeyRepository.Get(key);
            return inventoryKey == null || inventoryKey.EndDate.Date < currentDate.Date;
        }

        /// <summary>
        /// Writes the licence this object holds, starting on startingDate, or today when none is
        /// given (a licence renewed now); the key also goes to the database settings file, where
        /// ReadDbSettingsFor("Key") finds it.
        /// </summary>
        public void WriteExpireSettings(DateTime startingDate = default)
        {
            StartDate = startingDate == default ? DateTime.Today : startingDate;
            var expire = new[]
            {
                "StartDate=" + StartDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture),
                "SoftwareType=" + SoftwareType,
                "Key=" + Key,
                "Mobile=" + Mobile,
                "IsPaymentReceived=" + IsPaymentReceived,
            };
            File.WriteAllLines(_settingFile, expire.Append(SEAL + Seal(expire)));
            if (!string.IsNullOrEmpty(Key))
            {
                var lines = File.Exists(CommonInfo.DB_SETTING_FILE_PATH) ? File.ReadAllLines(CommonInfo.DB_SETTING_FILE_PATH).ToList() : new List<string>();
                lines.RemoveAll(x => x.StartsWith("Key="));
                lines.Add("Key=" + Key);
                File.WriteAllLines(CommonInfo.DB_SETTING_FILE_PATH, lines);
            }
            IsExpired(DateTime.Now);
        }

        public bool DelteExpireSettingsFile()
        {
            File.Delete(_settingFile);
            return !File.Exists(_settingFile);
        }

        public void ReadDbSettingsFor(string name, ref string value)
        {
            var settings = ReadSettings(CommonInfo.DB_SETTING_FILE_PATH);
            if (settings != null && settings.TryGetValue(name, out var found))
                value = found;
        }

        /// <summary>
        /// The seal of the expire file's lines on this machine: their HMAC-SHA256 keyed with its hardware id.
        /// </summary>
        private static string Seal(IEnumerable<string> lines)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(MachineId.Value));
            return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", lines))));
        }

        /// <summary>
        /// The "Name=value" lines of a settings file, or null when there is no such file.
        /// </summary>
        private static Dictionary<string, string> ReadSettings(string path)
        {
            if (!File.Exists(path))
                return null;
            return File.ReadAllLines(path).Where(x => x.Contains('='))
                .Select(x => x.Split('=', 2)).GroupBy(x => x[0].Trim()).ToDictionary(x => x.Key, x => x.Last()[1].Trim());
        }
    }
}
