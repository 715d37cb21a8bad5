using System;
using Volo.Abp.Domain.Entities;

namespace Zalvotia.Ics.Hydrology.Records
{
    /// <summary>
    /// The latest reading of a device.
    /// </summary>
    public class HydrologyCurrent : Entity<string>
    {
        public DateTime RecordTime { get; set; }

        public double Temperature { get; set; }

        public double WaterDistance { get; set; }
    }
}
