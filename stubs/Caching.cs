// Stand-in for Volo.Abp.Caching (not served here): typed entries as JSON in Microsoft's
// IDistributedCache (the memory one, registered by AbpEntityFrameworkCoreModule), the key holding
// the current tenant.
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem, TCacheKey> where TCacheItem : class
    {
        Task<TCacheItem> GetAsync(TCacheKey key);
        Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options);
        Task RemoveAsync(TCacheKey key);
    }

    public interface IDistributedCache<TCacheItem> : IDistributedCache<TCacheItem, string> where TCacheItem : class
    {
    }

    public class DistributedCache<TCacheItem, TCacheKey>(IDistributedCache cache, ICurrentTenant currentTenant) : IDistributedCache<TCacheItem, TCacheKey>
        where TCacheItem : class
    {
        /// <summary>
        /// Unlike ABP, which drops the tenant from the key of a cache whose item type is marked to
        /// ignore multi-tenancy, this key always includes the current tenant.
        /// </summary>
        protected virtual string NormalizeKey(TCacheKey key) => $"t:{currentTenant.Id},c:{typeof(TCacheItem).FullName},k:{key}";

        public virtual async Task<TCacheItem> GetAsync(TCacheKey key)
        {
            var bytes = await cache.GetAsync(NormalizeKey(key));
            return bytes == null ? null : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        public virtual Task SetAsync(TCacheKey key, TCacheItem value, DistributedCacheEntryOptions options)
        {
            return cache.SetAsync(NormalizeKey(key), JsonSerializer.SerializeToUtf8Bytes(value), options);
        }

        public virtual Task RemoveAsync(TCacheKey key) => cache.RemoveAsync(NormalizeKey(key));
    }

    public class DistributedCache<TCacheItem>(IDistributedCache cache, ICurrentTenant currentTenant)
        : DistributedCache<TCacheItem, string>(cache, currentTenant), IDistributedCache<TCacheItem> where TCacheItem : class
    {
    }
}
