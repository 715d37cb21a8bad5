/*
 * Gives client queries an IncludeDetails step that ignores its flag and returns the queryable
 * unchanged.
 */
using System.Linq;

namespace Zalvotia.Ics.Hydrology.Clients
{
    public static class HydrologyClientEfCoreQueryableExtensions
    {
        public static IQueryable<HydrologyClient> IncludeDetails(this IQueryable<HydrologyClient> queryable, bool include = true)
        {
            return queryable;
        }
    }
}
