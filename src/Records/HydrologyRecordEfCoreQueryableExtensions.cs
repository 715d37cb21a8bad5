/*
 * Gives history-record queries an IncludeDetails step that ignores its flag and returns the
 * queryable unchanged.
 */
using System.Linq;

namespace Zalvotia.Ics.Hydrology.Records
{
    public static class HydrologyRecordEfCoreQueryableExtensions
    {
        public static IQueryable<HydrologyRecord> IncludeDetails(this IQueryable<HydrologyRecord> queryable, bool include = true)
        {
            return queryable;
        }
    }
}
