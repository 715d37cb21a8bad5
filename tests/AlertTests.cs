/*
 * Tests alerts through the module's services: settings cached by id where the host reads them,
 * device notices cached for a time set by the alert level, and closing or reopening by id. Raising
 * UtcNow moves the clock the memory cache reads, so entries expire without waiting.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Caching;
using Xunit;
using Zalvotia.Ics.Hydrology.Alerts;

namespace Zalvotia.Ics.Hydrology.Tests
{
    public class AlertTests : HydrologyTestBase
    {
        private Task<T> Alerts<T>(Func<IHydrologyAlertRecordRepository, Task<T>> call) => InScopeAsync(call);

        [Fact]
        public async Task A_saved_setting_is_cached_under_its_id_in_the_host()
        {
            // The cache is a singleton from the root provider and keys each call by the tenant
            // current at that moment, here the host.
            var cache = Application.ServiceProvider.GetRequiredService<IDistributedCache<HydrologyAlertSetting, Guid>>();
            var setting = new HydrologyAlertSetting();
            using (ChangeTenant(Guid.NewGuid()))
            {
                // The insert runs under a new tenant, yet the read below happens in the host, so
                // the setting must be cached without that tenant.
                await InScopeAsync((IHydrologyAlertSettingRepository r) => r.InsertAsync(setting));
            }
            Assert.Equal(setting.Id, (await cache.GetAsync(setting.Id)).Id);

            // The clock jump expires the entry, so the hit after UpdateAsync shows that updating
            // caches the setting again.
            UtcNow += TimeSpan.FromDays(3600);
            Assert.Null(await cache.GetAsync(setting.Id));
            await InScopeAsync((IHydrologyAlertSettingRepository r) => r.UpdateAsync(setting));
            Assert.Equal(setting.Id, (await cache.GetAsync(setting.Id)).Id);
            // The delete goes through the DbContext, not the repository, so removal from the cache
            // has to follow from the save itself.
            await DeleteAsync(setting);
            Assert.Null(await cache.GetAsync(setting.Id));
        }

        [Theory]
        [InlineData(1, 5)]
        [InlineData(2, 15)]
        [InlineData(3, 30)]
        [InlineData(0, 60)]
        public async Task A_notice_is_cached_by_device_for_the_minutes_of_its_level(int level, int minutes)
        {
            var alert = new HydrologyAlertRecord { Id = Guid.NewGuid(), MaxWaterDistanceLevel = level, MsnInterval1 = 5, MsnInterval2 = 15, MsnInterval3 = 30 };
            using (ChangeTenant(Guid.NewGuid()))
            {
                // The notice is stored under a tenant and read in the host, so its key depends
                // only on the device number.
                await Alerts(async r => { await r.SetCacheAsync("D-1", alert); return alert; });
            }

            var cached = await Alerts(r => r.GetCacheAsync("D-1"));
            Assert.Equal((alert.Id, level, 5, 15, 30), (cached.Id, cached.MaxWaterDistanceLevel, cached.MsnInterval1, cached.MsnInterval2, cached.MsnInterval3));
            // For level 2 the entry lives 15 minutes: still there at 14, gone at 15. The read at
            // 14 would renew a sliding expiry, so the miss shows the time runs from the write.
            // Level 0 gets 60.
            UtcNow += TimeSpan.FromMinutes(minutes - 1);
            Assert.NotNull(await Alerts(r => r.GetCacheAsync("D-1")));
            UtcNow += TimeSpan.FromMinutes(1);
            Assert.Null(await Alerts(r => r.GetCacheAsync("D-1")));
        }

        [Fact]
        public async Task An_alert_is_closed_and_reopened_by_id()
        {
            var alert = await Alerts(r => r.InsertAsync(new HydrologyAlertRecord()));
            var closer = Guid.NewGuid();
            var time = new DateTime(2026, 12, 1, 9, 30, 0);

            await Alerts(r => r.UpdateCloseAsync(alert.Id, true, closer, "Ann", time, "checked"));
            var closed = await Alerts(r => r.GetAsync(alert.Id));
            Assert.Equal((true, closer, "Ann", time, "checked"), (closed.IsClosed, closed.CloserId.Value, closed.CloserName, closed.CloseTime.Value, closed.CloseContent));

            await Alerts(r => r.UpdateCloseAsync(alert.Id, false, null, null, null, null));
            var reopened = await Alerts(r => r.GetAsync(alert.Id));
            Assert.Equal((false, null, null, null, null), (reopened.IsClosed, reopened.CloserId, reopened.CloserName, reopened.CloseTime, reopened.CloseContent));

            // Closing an unknown id throws; the single row left afterwards shows the failed call
            // added nothing.
            await Assert.ThrowsAnyAsync<Exception>(() => Alerts(r => r.UpdateCloseAsync(Guid.NewGuid(), true, closer, "Ann", time, "checked")));
            var all = await Alerts(async r => await r.AsyncExecuter.ToListAsync(await r.GetQueryableAsync()));
            Assert.Equal((alert.Id, false), (Assert.Single(all).Id, all[0].IsClosed));
        }
    }
}
