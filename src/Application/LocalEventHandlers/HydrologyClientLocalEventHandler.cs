/*
 * Reacts to client change events in two stages. First it runs a database check with the tenant
 * filter off, which throws if another client row already carries the same device number. Then it
 * updates the caches with the tenant cleared. Two caches are kept in step, one keyed by device
 * number and one by client Id. The Id cache remembers the number a client was last cached under,
 * so a changed number does not leave a stale entry. Because the check runs first, a conflicting
 * change leaves both caches untouched.
 */
using Zalvotia.Ics.Hydrology.Clients;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Hydrology.Application.LocalEventHandlers
{
    /// <summary>
    /// Enforces that a device number is bound to one client across all tenants, then caches the
    /// client under its device number, or drops a deleted one.
    /// </summary>
    public class HydrologyClientLocalEventHandler : ILocalEventHandler<EntityChangedEventData<HydrologyClient>>, ITransientDependency
    {
        private readonly ICurrentTenant _currentTenant;
        private readonly IDataFilter _dataFilter;
        private readonly IDistributedCache<HydrologyClient> _clientCache;
        /// <summary>
        /// Holds the last cached copy of each client by Id. Its DeviceNo is the key to evict from
        /// _clientCache when a client's number changes.
        /// </summary>
        private readonly IDistributedCache<HydrologyClient, Guid> _clientIdCache;
        private readonly IHydrologyClientRepository _repository;

        public HydrologyClientLocalEventHandler(
            ICurrentTenant currentTenant,
            IDistributedCache<HydrologyClient> clientCache, 
            IDistributedCache<HydrologyClient, Guid> clientIdCache,
            IHydrologyClientRepository repository,
            IDataFilter dataFilter
            )
        {
            _currentTenant = currentTenant;
            _clientCache = clientCache;
            _clientIdCache = clientIdCache;
            _repository = repository;
            _dataFilter = dataFilter;
        }
        public virtual async Task HandleEventAsync(EntityChangedEventData<HydrologyClient> eventData)
        {
            var entity = eventData.Entity;
            // Disabling the IMultiTenant filter lets this query see clients of every tenant, not
            // just the current one.
            using (_dataFilter.Disable<IMultiTenant>())
            {
                var query = await _repository.GetQueryableAsync();
                // Excluding the client's own Id lets an update that keeps the same number pass,
                // because client A re-saved with its own number counts zero others. Deletion
                // events go through this check as well.
                if (await _repository.AsyncExecuter.CountAsync(query.Where(x => x.DeviceNo == entity.DeviceNo && x.Id != entity.Id)) > 0)
                {
                    await _repository.AsyncExecuter.ToListAsync(query.Where(x => x.DeviceNo == entity.DeviceNo && x.Id != entity.Id));
                    // UserFriendlyException returns the conflicting device number to the caller as
                    // a displayable message.
                    throw new UserFriendlyException($"设备号【{entity.DeviceNo}】已使用，无法再绑定！");
                }
            }

            // Clearing the tenant gives both caches tenant-free keys, matching
            // HydrologyClientRepository.GetCacheAsync, which reads with the tenant cleared too.
            using (_currentTenant.Change(null))
            {
                // Drops the number that the client was cached under before, kept by its Id.
                await _clientCache.RemoveAsync((await _clientIdCache.GetAsync(entity.Id))?.DeviceNo ?? entity.DeviceNo);
                // On deletion, the device-number entry is already gone after the step above, so
                // removing the Id entry leaves no trace in either cache.
                if (eventData is EntityDeletedEventData<HydrologyClient>)
                {
                    await _clientIdCache.RemoveAsync(entity.Id);
                    return;
                }
                // For example, if client X moves from number D1 to D2, the Id cache still held D1,
                // so D1 was evicted above and D2 and X are written here. The 3600-day lifetime
                // keeps both entries until the next change.
                await _clientCache.SetAsync(entity.DeviceNo, entity, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(3600) });
                await _clientIdCache.SetAsync(entity.Id, entity, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(3600) });
            }
        }

    }
}
