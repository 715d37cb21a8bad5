/*
 * Defaults for table prefix and schema; the tables get AppHydrology names.
 */
namespace Zalvotia.Ics.Hydrology
{
    public static class HydrologyDbProperties
    {
        public static string DbTablePrefix { get; set; } = "App";

        public static string DbSchema { get; set; } = null;
    }
}
