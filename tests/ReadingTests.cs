/*
 * Integration tests that run each repository call through InScopeAsync against the current-reading
 * and history repositories. The first checks that repeated writes for one key leave a single row
 * holding the newest values. The second checks that history rows are filtered by the tenant set
 * with ChangeTenant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zalvotia.Ics.Hydrology.Records;

namespace Zalvotia.Ics.Hydrology.Tests
{
    public class ReadingTests : HydrologyTestBase
    {
        private readonly DateTime _time = new DateTime(2026, 12, 1, 8, 0, 0);

        [Fact]
        public async Task InsertOrUpdate_keeps_one_row_per_key_with_its_latest_reading()
        {
            // D-1 is written at minute 0 and again at minute 5, so its row must end with 11.0 and
            // 2.5.
            foreach (var (key, minute, temperature, distance) in new[] { ("D-1", 0, 10.0, 3.0), ("D-2", 0, 20.0, 4.0), ("D-1", 5, 11.0, 2.5) })
            {
                await InScopeAsync((IHydrologyCurrentRepository r) => r.InsertOrUpdateAsync(
                    new HydrologyCurrent { Id = key, RecordTime = _time.AddMinutes(minute), Temperature = temperature, WaterDistance = distance }));
            }

            // Ordering by Id gives a stable order for the tuple comparison below.
            var rows = await InScopeAsync(async (IHydrologyCurrentRepository r) => await r.AsyncExecuter.ToListAsync((await r.GetQueryableAsync()).OrderBy(x => x.Id)));
            Assert.Equal(new[] { ("D-1", _time.AddMinutes(5), 11.0, 2.5), ("D-2", _time, 20.0, 4.0) }, rows.Select(x => (x.Id, x.RecordTime, x.Temperature, x.WaterDistance)));
        }

        [Fact]
        public async Task History_is_appended_and_each_tenant_reads_its_own()
        {
            var tenant = Guid.NewGuid();
            // One row has no tenant and two belong to the new tenant; DeviceNo comes from the
            // minute.
            foreach (var (tenantId, minute) in new (Guid?, int)[] { (null, 0), (tenant, 0), (tenant, 1) })
            {
                await InScopeAsync((IHydrologyRecordRepository r) => r.InsertAsync(new HydrologyRecord { TenantId = tenantId, DeviceNo = $"D-{minute}", RecordTime = _time.AddMinutes(minute) }));
            }

            Func<IHydrologyRecordRepository, Task<string[]>> readHistory = async r =>
                await r.AsyncExecuter.ToArrayAsync((await r.GetQueryableAsync()).IncludeDetails().OrderBy(x => x.RecordTime).Select(x => $"{x.TenantId}/{x.DeviceNo}"));
            // Outside ChangeTenant only the tenant-less row is read, and the null TenantId prints
            // as empty, giving "/D-0".
            Assert.Equal(new[] { "/D-0" }, await InScopeAsync(readHistory));
            using (ChangeTenant(tenant))
            {
                Assert.Equal(new[] { $"{tenant}/D-0", $"{tenant}/D-1" }, await InScopeAsync(readHistory));
            }
        }
    }
}
