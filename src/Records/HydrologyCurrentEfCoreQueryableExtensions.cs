/*
 * Gives current-reading queries an IncludeDetails step that ignores its flag and returns the
 * queryable unchanged.
 */
using System.Linq;

namespace Zalvotia.Ics.Hydrology.Records
{
    public static class HydrologyCurrentEfCoreQueryableExtensions
    {
        public static IQueryable<HydrologyCurrent> IncludeDetails(this IQueryable<HydrologyCurrent> queryable, bool include = true)
        {
            return queryable;
        }
    }
}
