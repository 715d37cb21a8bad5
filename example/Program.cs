// A short host: loads the module on SQLite and makes a few of its calls.
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Zalvotia.Ics.Hydrology.Records;

// Settings files are then looked up beside the program, not in the working directory.
using var application = await AbpApplicationFactory.CreateAsync<HydrologyExampleModule>(options => options.Configuration.BasePath = AppContext.BaseDirectory);
// Start-up drops and recreates the database, so it must finish before any repository call.
await application.InitializeAsync();
using var scope = application.ServiceProvider.CreateScope();
var tenant = Guid.Parse("00000000-0000-0000-0000-000000000001");

var clients = scope.ServiceProvider.GetRequiredService<IHydrologyClientRepository>();
// Device numbers are unique across tenants; the second client has no tenant, so it belongs to the
// host.
await clients.InsertAsync(new HydrologyClient { TenantId = tenant, DeviceNo = "D-001" });
await clients.InsertAsync(new HydrologyClient { DeviceNo = "D-002" });
// The host's tenant filter keeps only rows without a tenant, so only D-002 is listed.
Console.WriteLine($"Device numbers bound in the host: {string.Join(", ", await clients.GetByDeviceNoArrayAsync(null))}");

var reading = await scope.ServiceProvider.GetRequiredService<IHydrologyCurrentRepository>().InsertOrUpdateAsync(
    new HydrologyCurrent { Id = "D-001", RecordTime = new DateTime(2026, 12, 1, 8, 0, 0), Temperature = 11.5, WaterDistance = 3.25 });
Console.WriteLine($"Latest reading of {reading.Id}: {reading.RecordTime:yyyy-MM-dd HH:mm}, {reading.Temperature} °C, water distance {reading.WaterDistance}");

// Saving the client cached it under its device number for every tenant, so the host reads back
// D-001's tenant row.
var cached = await clients.GetCacheAsync("D-001");
Console.WriteLine($"Cached client of D-001: device {cached.DeviceNo}, tenant {cached.TenantId}");

[DependsOn(typeof(HydrologyEntityFrameworkCoreModule))]
public class HydrologyExampleModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // The module's DbContext is built on SQLite with its named connection string.
        Configure<AbpDbContextOptions>(options => options.Configure = (builder, connectionString) => builder.UseSqlite(connectionString));
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        var database = scope.ServiceProvider.GetRequiredService<HydrologyDbContext>().Database;
        // Dropping first gives each start an empty schema from the current model; EnsureCreated
        // alone keeps an existing database as it is.
        await database.EnsureDeletedAsync();
        await database.EnsureCreatedAsync();
    }
}
