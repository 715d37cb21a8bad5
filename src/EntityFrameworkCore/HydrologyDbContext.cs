/*
 * Entity Framework Core context for the hydrology module, with one set per entity: current
 * readings, history records, clients, alert settings and alert records. Table mapping is handed to
 * ConfigureHydrology, which applies the module's prefix and schema.
 */
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Records;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.Alerts;

namespace Zalvotia.Ics.Hydrology.EntityFrameworkCore;

/// <summary>
/// The connection comes from the connection string named Hydrology, and ABP falls back to the
/// default connection string when that name is not configured.
/// </summary>
[ConnectionStringName("Hydrology")]
public class HydrologyDbContext : AbpDbContext<HydrologyDbContext>, IHydrologyDbContext
{
    #region Current

    /// <summary>
    /// HydrologyCurrent is keyed by a string Id, unlike the Guid-keyed sets below.
    /// </summary>
    public DbSet<HydrologyCurrent> HydrologyCurrents { get; set; }

    #endregion

    #region Record

    public DbSet<HydrologyRecord> HydrologyRecords { get; set; }
    #endregion

    #region Client

    public DbSet<HydrologyClient> HydrologyClients { get; set; }

    #endregion

    #region AlertSetting

    public DbSet<HydrologyAlertSetting> HydrologyAlertSettings { get; set; }

    #endregion

    #region AlertRecord

    public DbSet<HydrologyAlertRecord> HydrologyAlertRecords { get; set; }

    #endregion



    public HydrologyDbContext(DbContextOptions<HydrologyDbContext> options)
        : base(options)
    {

    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Runs ABP's base model setup first, then maps this module's tables.
        base.OnModelCreating(builder);

        builder.ConfigureHydrology();
    }
}
