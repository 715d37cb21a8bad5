/*
 * Runs for each alert-setting change published on the local event bus and mirrors it into a
 * Guid-keyed distributed cache. The tenant is cleared around the cache calls, so entries get
 * tenant-free keys that any tenant's reader can resolve.
 */
using System;
using Zalvotia.Ics.Hydrology.Alerts;
using Zalvotia.Ics.Hydrology.Clients;
using Microsoft.Extensions.Caching.Distributed;
using System.Threading.Tasks;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Hydrology.Application.LocalEventHandlers
{
    /// <summary>
    /// Writes every changed alert setting into the distributed cache under its Id, so readers skip
    /// the database, and drops a deleted one.
    /// </summary>
    public class HydrologyAlertSettingLocalEventHandler : ILocalEventHandler<EntityChangedEventData<HydrologyAlertSetting>>, ITransientDependency
    {
        private readonly IDistributedCache<HydrologyAlertSetting, Guid> _alertSettingCache;
        private readonly ICurrentTenant _currentTenant;
        public HydrologyAlertSettingLocalEventHandler(IDistributedCache<HydrologyAlertSetting, Guid> alertSettingCache, ICurrentTenant currentTenant)
        {
            _alertSettingCache = alertSettingCache;
            _currentTenant = currentTenant;
        }


        /// <summary>
        /// The entity is read before the tenant switch and used for both branches, so a deletion
        /// still knows which Id to drop.
        /// </summary>
        public virtual async Task HandleEventAsync(EntityChangedEventData<HydrologyAlertSetting> eventData)
        {
            var entity = eventData.Entity;
            using (_currentTenant.Change(null))
            {
                // Deleted events are also EntityChangedEventData, so only this type test tells
                // removal apart from create or update. Without the early return, the deleted
                // setting would be written back into the cache.
                if (eventData is EntityDeletedEventData<HydrologyAlertSetting>)
                {
                    await _alertSettingCache.RemoveAsync(entity.Id);
                    return;
                }
                // A 3600-day lifetime makes the entry effectively permanent, so it changes only
                // when the next event for this setting arrives.
                await _alertSettingCache.SetAsync(entity.Id, entity, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(3600) });
            }
        }

    }
}
