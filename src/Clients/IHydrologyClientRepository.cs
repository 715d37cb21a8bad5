/*
 * Client lookups: the current tenant's device numbers, a client by number across tenants, and its
 * cached copy shared by all tenants.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Hydrology.Clients
{
    public interface IHydrologyClientRepository : IRepository<HydrologyClient, Guid>
    {
        Task<string[]> GetByDeviceNoArrayAsync(Guid? id);

        Task<HydrologyClient> GetByDeviceNoAsync(string deviceNo);

        Task<HydrologyClient> GetCacheAsync(string deviceNo);
    }
}
