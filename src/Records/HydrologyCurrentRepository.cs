/*
 * Keeps one current-reading row per string Id and upserts it from each incoming reading. A new Id
 * is inserted whole, while a known one has only its time, temperature and water distance
 * overwritten.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.Hydrology.Records
{
    public class HydrologyCurrentRepository : EfCoreRepository<IHydrologyDbContext, HydrologyCurrent, string>, IHydrologyCurrentRepository
    {
        public HydrologyCurrentRepository(IDbContextProvider<IHydrologyDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// FindAsync returns null when no row has this Id, which takes the insert path and returns
        /// the inserted entity.
        /// </summary>
        public virtual async Task<HydrologyCurrent> InsertOrUpdateAsync(HydrologyCurrent entity)
        {
            var hydrologyCurrent = await FindAsync(x => x.Id == entity.Id);

            if (hydrologyCurrent == null)
            {
                return await InsertAsync(entity);
            }

            // Only these three fields are copied onto the stored row, so any other values on the
            // incoming entity are ignored for an existing Id.
            hydrologyCurrent.RecordTime = entity.RecordTime;
            hydrologyCurrent.Temperature = entity.Temperature;
            hydrologyCurrent.WaterDistance = entity.WaterDistance;

            return await UpdateAsync(hydrologyCurrent);
        }


    }
}
