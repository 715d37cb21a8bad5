/*
 * Latest-reading repository keyed by device number; InsertOrUpdateAsync returns the stored
 * reading.
 */
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Hydrology.Records
{
    public interface IHydrologyCurrentRepository : IRepository<HydrologyCurrent, string>
    {
        Task<HydrologyCurrent> InsertOrUpdateAsync(HydrologyCurrent entity);
    }
}
