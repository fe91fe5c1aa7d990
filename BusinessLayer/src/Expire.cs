/*
 * Wraps another IExpire so that the business layer can expose the expiry and licensing members
 * without holding the data-layer implementation directly. Every call goes to the inner object held
 * in _expire, so that object's state is what callers read and change.
 */
using DataLayer;
using System;

namespace BusinessLayer
{
    

    /// <summary>
    /// Passes every member straight to the wrapped IExpire, adding no logic of its own.
    /// </summary>
    public class Expire : IExpire
    {
        IExpire _expire;
        /// <summary>
        /// No null check is made here; a null expire only fails with NullReferenceException at the
        /// first member call.
        /// </summary>
        public Expire(IExpire expire)
        {
            _expire = expire;
        }
        public bool IsExpired(DateTime currentDate)
        {
            return _expire.IsExpired(currentDate);
        }

        public bool CheckNet() => _expire.CheckNet();
        public CommonLib.SoftwareType SoftwareType { get => _expire.SoftwareType; set => _expire.SoftwareType = value; }
        public bool IsPaymentReceived { get => _expire.IsPaymentReceived; set => _expire.IsPaymentReceived = value; }
        public string _settingFile => _expire._settingFile;
        public string ExpireFile => _expire.ExpireFile;
        public string Key { get => _expire.Key; set => _expire.Key = value; }
        public DateTime StartDate { get => _expire.StartDate; set => _expire.StartDate = value; }
        public string Mobile { get => _expire.Mobile; set => _expire.Mobile = value; }
        public int RemainingDays { get => _expire.RemainingDays; set => _expire.RemainingDays = value; }
        public bool IsExpired(UnitOfWorkDemo.Core.Models.Renew.ExpirePost expirePost, DateTime currentDate) => _expire.IsExpired(expirePost, currentDate);
        /// <summary>
        /// This wrapper's own default, default(DateTime), is always passed on explicitly, so the
        /// inner method's default value never applies.
        /// </summary>
        public void WriteExpireSettings(DateTime startingDate = default) => _expire.WriteExpireSettings(startingDate);
        public bool DelteExpireSettingsFile() => _expire.DelteExpireSettingsFile();
        public bool IsExpireCheckServer(DateTime currentDate, string key) => _expire.IsExpireCheckServer(currentDate, key);
        /// <summary>
        /// Whatever the inner call writes to value flows back to the caller's variable through the
        /// ref parameter.
        /// </summary>
        public void ReadDbSettingsFor(string name, ref string value) => _expire.ReadDbSettingsFor(name, ref value);
    }
}
