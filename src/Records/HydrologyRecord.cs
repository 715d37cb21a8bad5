/*
 * A stored reading of a device, with its tenant, client id and soft-delete flag; HydrologyCurrent
 * keeps only the latest reading per device.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.Hydrology.Records
{
    public class HydrologyRecord : Entity<Guid>, IMultiTenant, ISoftDelete
    {
        public Guid? TenantId { get; set; }

        public string DeviceNo { get; set; }

        public Guid ClientId { get; set; }

        public DateTime RecordTime { get; set; }

        public double Temperature { get; set; }

        public double WaterDistance { get; set; }

        public bool IsDeleted { get; set; }
    }
}
