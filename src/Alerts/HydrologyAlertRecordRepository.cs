/*
 * Stores alert records through the generic Entity Framework Core repository and keeps one record
 * per device in a distributed cache keyed by device number. Both cache methods clear the current
 * tenant for the call, so reads and writes use the same tenant-free key whatever the caller's
 * tenant is. UpdateCloseAsync loads a record by Id, overwrites its closing fields and saves it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public class HydrologyAlertRecordRepository : EfCoreRepository<IHydrologyDbContext, HydrologyAlertRecord, Guid>, IHydrologyAlertRecordRepository
    {
        private readonly IDistributedCache<HydrologyAlertRecord> _alertRecordCache;
        public HydrologyAlertRecordRepository(IDbContextProvider<IHydrologyDbContext> dbContextProvider, IDistributedCache<HydrologyAlertRecord> alertRecordCache)
            : base(dbContextProvider)
        {
            _alertRecordCache = alertRecordCache;
        }


        public virtual async Task<HydrologyAlertRecord> GetCacheAsync(string deviceNo)
        {
            using (CurrentTenant.Change(null))
            {
                return await _alertRecordCache.GetAsync(deviceNo);
            }
        }

        public virtual async Task SetCacheAsync(string deviceNo, HydrologyAlertRecord entity)
        {
            using (CurrentTenant.Change(null))
            {
                // The cache lifetime defaults to 60 minutes, and levels 1 to 3 take the record's
                // own interval instead. For example, level 2 with MsnInterval2 = 15 keeps the
                // entry for 15 minutes, while level 0 or 4 keeps 60.
                var time = 60;
                switch (entity.MaxWaterDistanceLevel)
                {
                    case 1:
                        time = entity.MsnInterval1;
                        break;
                    case 2:
                        time = entity.MsnInterval2;
                        break;
                    case 3:
                        time = entity.MsnInterval3;
                        break;
                }
                // DistributedCacheEntryOptions accepts only a positive span here, so an interval
                // of zero or less throws instead of caching.
                await _alertRecordCache.SetAsync(deviceNo, entity, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(time) });
            }
        }

        /// <summary>
        /// GetAsync throws when no record has this id, so a missing record never reaches the
        /// assignments.
        /// </summary>
        public virtual async Task<HydrologyAlertRecord> UpdateCloseAsync(Guid id, bool isClosed, Guid? closerId, string closerName, DateTime? closeTime, string closeContent)
        {
            var hydrologyAlertRecord = await GetAsync(id);

            // All five fields are written exactly as passed, so null arguments clear the closer
            // and close details that were stored before.
            hydrologyAlertRecord.IsClosed = isClosed;
            hydrologyAlertRecord.CloserId = closerId;
            hydrologyAlertRecord.CloserName = closerName;
            hydrologyAlertRecord.CloseTime = closeTime;
            hydrologyAlertRecord.CloseContent = closeContent;

            return await UpdateAsync(hydrologyAlertRecord);
        }
    }
}
