/*
 * Repository contract for alert records: a per-device cache of the latest notice, whose lifetime
 * follows the record's level, and an update of the close fields by id.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public interface IHydrologyAlertRecordRepository : IRepository<HydrologyAlertRecord, Guid>
    {
        Task<HydrologyAlertRecord> GetCacheAsync(string deviceNo);

        Task SetCacheAsync(string deviceNo, HydrologyAlertRecord entity);

        Task<HydrologyAlertRecord> UpdateCloseAsync(Guid id, bool isClosed, Guid? closerId, string closerName, DateTime? closeTime, string closeContent);
    }
}
