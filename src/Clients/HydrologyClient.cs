/*
 * A device bound to a tenant, or to the host when TenantId is null.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Hydrology.Clients
{
    public class HydrologyClient : Entity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }

        public string DeviceNo { get; set; }
    }
}
