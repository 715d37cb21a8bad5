/*
 * Gives each test its own SQLite file and its own clock, wired into the memory distributed cache
 * so tests expire entries by raising UtcNow. xUnit calls InitializeAsync before each test and
 * DisposeAsync after it; the helpers run each call in a new DI scope or under a chosen tenant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using Volo.Abp;
using Volo.Abp.MultiTenancy;
using Xunit;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;

namespace Zalvotia.Ics.Hydrology.Tests
{
    /// <summary>Starts the example host's module, as an ABP application does, on a SQLite file of its own.</summary>
    public abstract class HydrologyTestBase : IAsyncLifetime, ISystemClock
    {
        /// <summary>
        /// A new file per test instance keeps tests from seeing each other's rows.
        /// </summary>
        protected readonly string DatabasePath = Path.Combine(Path.GetTempPath(), $"hydrology-{Guid.NewGuid()}.db");
        protected IAbpApplicationWithInternalServiceProvider Application;

        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;

        public async Task InitializeAsync()
        {
            Application = await AbpApplicationFactory.CreateAsync<HydrologyExampleModule>(options =>
            {
                // Replacing the configuration means only these keys exist; settings files next to
                // the test are not read.
                options.Services.ReplaceConfiguration(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["ConnectionStrings:Hydrology"] = $"Data Source={DatabasePath}",
                    ["Abp:Telemetry:IsEnabled"] = "false"
                }).Build());
                options.Services.Configure<MemoryDistributedCacheOptions>(cache => cache.Clock = this);
            });
            await Application.InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            await Application.ShutdownAsync();
            Application.Dispose();
            // Pooled connections can keep the file open, which would make the delete fail.
            SqliteConnection.ClearAllPools();
            File.Delete(DatabasePath);
        }

        /// <summary>
        /// Each call gets a new scope and DbContext, disposed at the end, so entities it returns
        /// are detached when the next call sees them.
        /// </summary>
        protected async Task<TResult> InScopeAsync<TService, TResult>(Func<TService, Task<TResult>> call)
        {
            using var scope = Application.ServiceProvider.CreateScope();
            return await call(scope.ServiceProvider.GetRequiredService<TService>());
        }

        protected Task<int> DeleteAsync<TEntity>(TEntity entity) where TEntity : class =>
            InScopeAsync((IHydrologyDbContext db) => { db.Set<TEntity>().Remove(entity); return db.SaveChangesAsync(); });

        protected IDisposable ChangeTenant(Guid? id) => Application.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(id);
    }
}
