/*
 * Registers HydrologyDbContext with ABP's dependency injection and replaces the default repository
 * of each of the five entities with its custom class. A repository resolved for any of these
 * entities is then the module's own implementation, with its extra methods.
 */
using Zalvotia.Ics.Hydrology.Alerts;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.Records;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Hydrology.EntityFrameworkCore;

/// <summary>
/// ABP initializes the domain, EF Core and Identity EF Core modules before this one.
/// </summary>
[DependsOn(
       typeof(HydrologyDomainModule),
        typeof(AbpEntityFrameworkCoreModule),
       typeof(AbpIdentityEntityFrameworkCoreModule)
        )]
public class HydrologyEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Each AddRepository call pairs an entity with the class that serves its default
        // repository, so removing a line falls back to the plain generic repository for that
        // entity.
        context.Services.AddAbpDbContext<HydrologyDbContext>(options =>
        {
            options.AddRepository<HydrologyCurrent, HydrologyCurrentRepository>();
            options.AddRepository<HydrologyRecord, HydrologyRecordRepository>();

            options.AddRepository<HydrologyClient, HydrologyClientRepository>();
            options.AddRepository<HydrologyAlertSetting, HydrologyAlertSettingRepository>();
            options.AddRepository<HydrologyAlertRecord, HydrologyAlertRecordRepository>();

        });
    }
}
