using DataLayer;
using System;

namespace BusinessLayer
{
    

    /// <summary>
    /// Passes IsExpired straight to the wrapped IExpire, adding no logic of its own.
    /// </summary>
    public class Expire : IExpire
    {
        IExpire _expire;
        public Expire(IExpire expire)
        {
            _expire = expire;
        }
        public bool IsExpired(DateTime currentDate)
        {
            return _expire.IsExpired(currentDate);
        }
    }
}
