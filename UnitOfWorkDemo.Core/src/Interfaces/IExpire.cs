/*
 * Declares expiry tracking for a SoftwareType: a network check, start date, remaining days,
 * payment flag and key, a local check from an ExpirePost, a server check by key, and writing or
 * deleting the expiry settings file.
 */
using CommonLib;
using System;
using UnitOfWorkDemo.Core.Models.Renew;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IExpire
    {
        public bool CheckNet();

        SoftwareType SoftwareType { get; set; }
        bool IsPaymentReceived { get; set; }
        string _settingFile { get; }
        string ExpireFile { get; }
        string Key { get; set; }
        public DateTime StartDate { get; set; }
         string Mobile { get; set; }
        int RemainingDays { get; set; }
        bool IsExpired(ExpirePost expirePost,DateTime currentDate);
        /// <summary>
        /// Omitting startingDate passes DateTime.MinValue, which cannot be told apart from an
        /// explicit MinValue.
        /// </summary>
        void WriteExpireSettings(DateTime startingDate=default);
        bool DelteExpireSettingsFile();
        public bool IsExpireCheckServer(DateTime currentDate, string key);
    }
}
