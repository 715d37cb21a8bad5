/*
 * Gives alert-setting queries an IncludeDetails step that ignores its flag and returns the
 * queryable unchanged.
 */
using System.Linq;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public static class HydrologyAlertSettingEfCoreQueryableExtensions
    {
        public static IQueryable<HydrologyAlertSetting> IncludeDetails(this IQueryable<HydrologyAlertSetting> queryable, bool include = true)
        {
            return queryable;
        }
    }
}
