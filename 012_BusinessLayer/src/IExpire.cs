using UnitOfWorkDemo.Core.Models.Client;
using System;

namespace BusinessLayer
{
    /// <summary>
    /// Expiry check against a date supplied by the caller rather than the clock.
    /// </summary>
    public interface IExpire
    {
        bool IsExpired(DateTime currentDate);
    }
}
