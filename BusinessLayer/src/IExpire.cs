using UnitOfWorkDemo.Core.Models.Renew;
using CommonLib;
using System;

namespace BusinessLayer
{
    /// <summary>
    /// Licence expiry checks backed by a settings file and a server check; the date to check
    /// against is supplied by the caller rather than the clock.
    /// </summary>
    public interface IExpire
    {
        bool IsExpired(DateTime currentDate);

        public bool CheckNet();

        SoftwareType SoftwareType { get; set; }
        bool IsPaymentReceived { get; set; }
        string _settingFile { get; }
        string ExpireFile { get; }
        string Key { get; set; }
        public DateTime StartDate { get; set; }
        string Mobile { get; set; }
        int RemainingDays { get; set; }
        bool IsExpired(ExpirePost expirePost, DateTime currentDate);
        /// <summary>
        /// default means no starting date was passed; the implementation chooses what that means.
        /// </summary>
        void WriteExpireSettings(DateTime startingDate = default);
        bool DelteExpireSettingsFile();
        public bool IsExpireCheckServer(DateTime currentDate, string key);

        /// <summary>
        /// Reads the value of the named line of the database settings file into value; a name the
        /// file lacks leaves value as it was.
        /// </summary>
        void ReadDbSettingsFor(string name, ref string value);
    }
}
