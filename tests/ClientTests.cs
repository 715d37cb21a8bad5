/*
 * Tests client rules: one client per device number across all tenants, lookups by number that
 * ignore the tenant, device-number lists that follow it, and a cache by device number shared by
 * every tenant. Clients are inserted from the host with an explicit TenantId; both tenant ids are
 * new per test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Xunit;
using Zalvotia.Ics.Hydrology.Clients;

namespace Zalvotia.Ics.Hydrology.Tests
{
    public class ClientTests : HydrologyTestBase
    {
        private readonly Guid _tenantA = Guid.NewGuid();
        private readonly Guid _tenantB = Guid.NewGuid();

        private Task<T> Clients<T>(Func<IHydrologyClientRepository, Task<T>> call) => InScopeAsync(call);

        private Task<HydrologyClient> InsertAsync(Guid tenantId, string deviceNo) => Clients(r => r.InsertAsync(new HydrologyClient { TenantId = tenantId, DeviceNo = deviceNo }));

        [Fact]
        public async Task A_device_number_binds_to_one_client_across_tenants()
        {
            var bound = await InsertAsync(_tenantA, "D-1");
            var other = await InsertAsync(_tenantB, "D-2");
            // Saving a client with its own number passes, so the uniqueness check leaves out the
            // client being saved.
            await Clients(r => r.UpdateAsync(bound));

            var rejected = await Assert.ThrowsAsync<UserFriendlyException>(() => InsertAsync(_tenantB, "D-1"));
            Assert.Equal("设备号【D-1】已使用，无法再绑定！", rejected.Message);
            other.DeviceNo = "D-1";
            await Assert.ThrowsAsync<UserFriendlyException>(() => Clients(r => r.UpdateAsync(other)));
            // other still has D-2, so the rejected update was not kept.
            Assert.Equal(other.Id, (await Clients(r => r.GetByDeviceNoAsync("D-2"))).Id);
            Assert.Equal(bound.Id, (await Clients(r => r.GetByDeviceNoAsync("D-1"))).Id);
            Assert.Equal(bound.Id, (await Clients(r => r.GetCacheAsync("D-1"))).Id);
        }

        [Fact]
        public async Task A_saved_client_is_cached_under_its_device_number_for_every_tenant()
        {
            var client = await InsertAsync(_tenantA, "D-1");

            using (ChangeTenant(_tenantB))
            {
                // Under tenant B the cache returns tenant A's client, so cached clients are not
                // split by tenant.
                var cached = await Clients(r => r.GetCacheAsync("D-1"));
                Assert.Equal((client.Id, "D-1", _tenantA), (cached.Id, cached.DeviceNo, cached.TenantId));
                client.DeviceNo = "D-2";
                await Clients(r => r.UpdateAsync(client));
                // Renaming the device removes the entry under the old number and adds one under
                // the new.
                Assert.Null(await Clients(r => r.GetCacheAsync("D-1")));
                Assert.Equal(client.Id, (await Clients(r => r.GetCacheAsync("D-2"))).Id);
                await DeleteAsync(client);
                Assert.Null(await Clients(r => r.GetCacheAsync("D-2")));
            }
        }

        [Fact]
        public async Task Device_numbers_are_listed_for_the_current_tenant_and_found_in_any()
        {
            var first = await InsertAsync(_tenantA, "D-1");
            await InsertAsync(_tenantA, "D-2");
            var foreign = await InsertAsync(_tenantB, "D-3");

            using (ChangeTenant(_tenantA))
            {
                // Sorted before comparing, so the test does not depend on the order rows come back
                // in.
                Assert.Equal(new[] { "D-1", "D-2" }, (await Clients(r => r.GetByDeviceNoArrayAsync(null))).Order());
                Assert.Equal(new[] { "D-1" }, await Clients(r => r.GetByDeviceNoArrayAsync(first.Id)));
                // An id from another tenant gives an empty array, not an error, because the tenant
                // filter hides that client.
                Assert.Empty(await Clients(r => r.GetByDeviceNoArrayAsync(foreign.Id)));
                Assert.Equal(foreign.Id, (await Clients(r => r.GetByDeviceNoAsync("D-3"))).Id);
            }
        }
    }
}
