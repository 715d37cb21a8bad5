/*
 * Adds an IncludeDetails step to alert-record queries that ignores its flag and returns the same
 * queryable unchanged.
 */
using System.Linq;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public static class HydrologyAlertRecordEfCoreQueryableExtensions
    {
        public static IQueryable<HydrologyAlertRecord> IncludeDetails(this IQueryable<HydrologyAlertRecord> queryable, bool include = true)
        {
            return queryable;
        }
    }
}
