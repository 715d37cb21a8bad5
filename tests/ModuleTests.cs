/*
 * Checks the module's wiring: each repository interface resolves to its EF Core class, the
 * DbContext uses the configured SQLite file, and table names follow the prefix and schema options.
 * It also checks that IncludeDetails returns each set unchanged.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zalvotia.Ics.Hydrology.Alerts;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Records;

namespace Zalvotia.Ics.Hydrology.Tests
{
    public class ModuleTests : HydrologyTestBase
    {
        /// <summary>
        /// Listed in alphabetical order since the asserts compare them with sorted table names; a
        /// new suffix must go in its sorted place.
        /// </summary>
        private static readonly string[] Tables = { "AlertRecords", "AlertSettings", "Clients", "Currents", "Records" };

        [Fact]
        public void Module_starts_with_its_repositories_and_tables()
        {
            using var scope = Application.ServiceProvider.CreateScope();
            var services = scope.ServiceProvider;
            Assert.IsType<HydrologyCurrentRepository>(services.GetRequiredService<IHydrologyCurrentRepository>());
            Assert.IsType<HydrologyRecordRepository>(services.GetRequiredService<IHydrologyRecordRepository>());
            Assert.IsType<HydrologyClientRepository>(services.GetRequiredService<IHydrologyClientRepository>());
            Assert.IsType<HydrologyAlertSettingRepository>(services.GetRequiredService<IHydrologyAlertSettingRepository>());
            Assert.IsType<HydrologyAlertRecordRepository>(services.GetRequiredService<IHydrologyAlertRecordRepository>());

            var dbContext = services.GetRequiredService<HydrologyDbContext>();
            Assert.Equal($"Data Source={DatabasePath}", dbContext.Database.GetConnectionString());
            // The default prefix App gives names such as AppHydrologyClients.
            Assert.Equal(Tables.Select(t => "AppHydrology" + t), dbContext.Model.GetEntityTypes().Select(t => t.GetTableName()).Order());

            var builder = new ModelBuilder();
            // A bare model with other options shows prefix and schema are taken from them: Clients
            // becomes water.IcsHydrologyClients.
            builder.ConfigureHydrology(options =>
            {
                options.TablePrefix = "Ics";
                options.Schema = "water";
            });
            Assert.Equal(Tables.Select(t => "water.IcsHydrology" + t), builder.Model.GetEntityTypes().Select(t => $"{t.GetSchema()}.{t.GetTableName()}").Order());
        }

        [Fact]
        public void IncludeDetails_passes_each_query_through()
        {
            using var scope = Application.ServiceProvider.CreateScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<IHydrologyDbContext>();
            // IncludeDetails returns the very same set, with the default argument and with false
            // alike.
            Assert.Same(dbContext.HydrologyCurrents, dbContext.HydrologyCurrents.IncludeDetails());
            Assert.Same(dbContext.HydrologyRecords, dbContext.HydrologyRecords.IncludeDetails());
            Assert.Same(dbContext.HydrologyClients, dbContext.HydrologyClients.IncludeDetails());
            Assert.Same(dbContext.HydrologyAlertSettings, dbContext.HydrologyAlertSettings.IncludeDetails());
            Assert.Same(dbContext.HydrologyAlertRecords, dbContext.HydrologyAlertRecords.IncludeDetails(false));
        }
    }
}
