/*
 * The module's EF Core context contract, with one DbSet per entity and the connection string name
 * Hydrology; repositories reach the concrete context through this interface.
 */
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Records;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.Alerts;

namespace Zalvotia.Ics.Hydrology.EntityFrameworkCore;

[ConnectionStringName("Hydrology")]
public interface IHydrologyDbContext : IEfCoreDbContext
{
    DbSet<HydrologyCurrent> HydrologyCurrents { get; }

    DbSet<HydrologyRecord> HydrologyRecords { get; }

    DbSet<HydrologyClient> HydrologyClients { get; }

    DbSet<HydrologyAlertSetting> HydrologyAlertSettings { get; }

    DbSet<HydrologyAlertRecord> HydrologyAlertRecords { get; }
}
