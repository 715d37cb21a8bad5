/*
 * Persisted alert holding the highest water-distance level reached, one interval per level 1 to 3
 * (the tests use them as cache minutes), and close details that UpdateCloseAsync sets or clears.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace Zalvotia.Ics.Hydrology.Alerts
{
    public class HydrologyAlertRecord : Entity<Guid>
    {
        public int MaxWaterDistanceLevel { get; set; }

        public int MsnInterval1 { get; set; }

        public int MsnInterval2 { get; set; }

        public int MsnInterval3 { get; set; }

        public bool IsClosed { get; set; }

        public Guid? CloserId { get; set; }

        public string CloserName { get; set; }

        public DateTime? CloseTime { get; set; }

        public string CloseContent { get; set; }
    }
}
