/*
 * Maps the hydrology entities to tables whose names are a prefix plus a fixed name, placed in a
 * schema. Both start from HydrologyDbProperties and can be changed by a caller-supplied callback.
 * Each entity gets ABP's conventional setup, and only the history-record table gets extra indexes
 * and a length cap.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Records;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.Alerts;

namespace Zalvotia.Ics.Hydrology.EntityFrameworkCore;

public static class HydrologyDbContextModelCreatingExtensions
{
    /// <summary>
    /// Check.NotNull throws ArgumentNullException for a null builder, while a null optionsAction is
    /// simply skipped.
    /// </summary>
    public static void ConfigureHydrology(
        this ModelBuilder builder,
        Action<HydrologyModelBuilderConfigurationOptions> optionsAction = null)
    {
        Check.NotNull(builder, nameof(builder));

        // The callback runs after these defaults are set, so it can override them. For example,
        // setting the prefix to "X" maps records to table "XHydrologyRecords".
        var options = new HydrologyModelBuilderConfigurationOptions(
            HydrologyDbProperties.DbTablePrefix,
            HydrologyDbProperties.DbSchema
        );

        optionsAction?.Invoke(options);
        builder.Entity<HydrologyCurrent>(b =>
        {
            b.ToTable(options.TablePrefix + "HydrologyCurrents", options.Schema);
            b.ConfigureByConvention();
            // The string key is capped at 64 characters.
            b.Property(x => x.Id).HasMaxLength(64);
        });

        builder.Entity<HydrologyRecord>(b =>
        {
            b.ToTable(options.TablePrefix + "HydrologyRecords", options.Schema);
            b.ConfigureByConvention();
            // These are separate single-column indexes on tenant, device, client, record time and
            // the soft-delete flag, and no composite index is defined.
            b.HasIndex(x => x.TenantId);
            // The 64-character cap bounds the DeviceNo column that the next index covers.
            b.Property(x => x.DeviceNo).HasMaxLength(64);
            b.HasIndex(x => x.DeviceNo);
            b.HasIndex(x => x.ClientId);
            b.HasIndex(x => x.RecordTime);
            b.HasIndex(x => x.IsDeleted);
        });

        builder.Entity<HydrologyClient>(b =>
        {
            b.ToTable(options.TablePrefix + "HydrologyClients", options.Schema);
            b.ConfigureByConvention();
        });

        builder.Entity<HydrologyAlertSetting>(b =>
        {
            b.ToTable(options.TablePrefix + "HydrologyAlertSettings", options.Schema);
            b.ConfigureByConvention();
        });

        builder.Entity<HydrologyAlertRecord>(b =>
        {
            b.ToTable(options.TablePrefix + "HydrologyAlertRecords", options.Schema);
            b.ConfigureByConvention();
        });
    }
}
