/*
 * Serves history records keyed by Guid through the generic Entity Framework Core repository. It
 * adds no members beyond those inherited and those required by IHydrologyRecordRepository.
 */
using Microsoft.EntityFrameworkCore;
using System;
using Zalvotia.Ics.Hydrology.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.Hydrology.Records
{
    public class HydrologyRecordRepository : EfCoreRepository<IHydrologyDbContext, HydrologyRecord, Guid>, IHydrologyRecordRepository
    {
        public HydrologyRecordRepository(IDbContextProvider<IHydrologyDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

    }
}
