/*
 * Static helpers that store, remove and read typed values in a caller-supplied IMemoryCache under
 * string keys.
 */
using Microsoft.Extensions.Caching.Memory;

namespace BusinessLayer.API
{
    public class CacheStorage
    {
        public static void AddInCache<T>(IMemoryCache memoryCache, string cacheKey, T company)
        {
            if (string.IsNullOrEmpty(cacheKey))
                return;

            // This is a sliding expiration: an entry left unread for 120 minutes is evicted, and
            // each read starts the window again.
            var cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(120));

            memoryCache.Set(cacheKey, company, cacheEntryOptions);
        }

        public static void ClearCache(IMemoryCache memoryCache, string cacheKey)
        {
            memoryCache.Remove(cacheKey);
        }

        /// <summary>
        /// A cached null, or a value not of type T, counts as a miss, and then both the out value
        /// and the return value are default.
        /// </summary>
        public static T? GetVal<T>(IMemoryCache memoryCache, string cacheKey, out T? value)
        {
            value = default;
            if (memoryCache.TryGetValue(cacheKey, out T cachedValue) && cachedValue != null)
            {
                value = cachedValue;
                return cachedValue;
            }

            return default;
        }
    }
}
