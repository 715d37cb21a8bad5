/*
 * EF Core repository for alert settings on the module's DbContext, adding nothing to the base
 * repository; tests resolve it through IHydrologyAlertSettingRepository.
 */
using System;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public class HydrologyAlertSettingRepository : EfCoreRepository<IHydrologyDbContext, HydrologyAlertSetting, Guid>, IHydrologyAlertSettingRepository
    {
        public HydrologyAlertSettingRepository(IDbContextProvider<IHydrologyDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
