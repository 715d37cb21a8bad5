/*
 * Repository contract for alert settings, with only the inherited members.
 */
using System;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public interface IHydrologyAlertSettingRepository : IRepository<HydrologyAlertSetting, Guid>
    {
    }
}
