/*
 * Carries the table prefix and schema that ConfigureHydrology applies. Built without arguments, it
 * gives an empty prefix and a null schema, so tables keep their plain names in the provider's
 * default schema.
 */
using Zalvotia.Ics.Hydrology.Alerts;
using Zalvotia.Ics.Hydrology.Clients;
using Zalvotia.Ics.Hydrology.Records;
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Zalvotia.Ics.Hydrology.EntityFrameworkCore
{
    public class HydrologyModelBuilderConfigurationOptions : AbpModelBuilderConfigurationOptions
    {
        public HydrologyModelBuilderConfigurationOptions(
            string tablePrefix = "", 
            string schema = null) 
            : base(
                tablePrefix, 
                schema)
        {
        }
    }
}
