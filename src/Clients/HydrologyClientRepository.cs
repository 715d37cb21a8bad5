/*
 * Extends the generic client repository with three lookups: device numbers by an optional client
 * Id, a single client by number across tenants, and a cache read keyed by number. Nothing in this
 * class writes that cache; HydrologyClientLocalEventHandler fills it.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Volo.Abp.Caching;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Hydrology.Clients
{
    public class HydrologyClientRepository : EfCoreRepository<IHydrologyDbContext, HydrologyClient, Guid>, IHydrologyClientRepository
    {
        private readonly IDistributedCache<HydrologyClient> _clientCache;
        public HydrologyClientRepository(IDbContextProvider<IHydrologyDbContext> dbContextProvider, IDistributedCache<HydrologyClient> clientCache)
            : base(dbContextProvider)
        {
            _clientCache = clientCache;
        }

        /// <summary>
        /// A null id makes WhereIf add no filter, so the numbers of all clients visible to the
        /// current tenant are returned. A given id yields at most one number, or an empty array if
        /// nothing matches.
        /// </summary>
        public virtual async Task<string[]> GetByDeviceNoArrayAsync(Guid? id)
        {
            var query = await GetQueryableAsync();

            return await AsyncExecuter.ToArrayAsync(query.WhereIf(id.HasValue, x => x.Id == id.Value).Select(x => x.DeviceNo));
        }

        /// <summary>
        /// With the tenant filter off, the number is matched against every tenant's clients, and
        /// the result is null when none match.
        /// </summary>
        public async Task<HydrologyClient> GetByDeviceNoAsync(string deviceNo)
        {
            using (DataFilter.Disable<IMultiTenant>())
            {
                return await FindAsync(x => x.DeviceNo == deviceNo);
            }
        }

        /// <summary>
        /// Reads with the tenant cleared so the key matches the tenant-free entry written by the
        /// event handler. A miss returns null.
        /// </summary>
        public virtual async Task<HydrologyClient> GetCacheAsync(string deviceNo)
        {
            using (CurrentTenant.Change(null))
            {
                return await _clientCache.GetAsync(deviceNo);
            }
        }
    }
}
