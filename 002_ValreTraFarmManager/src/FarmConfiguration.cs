/*
 * Process-wide farm settings held in static properties; WeightExtensions reads WeightUnit and
 * Currency here on each call.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager
{
    public static class FarmConfiguration
    {
        public static string Name { get; set; }

        public static string Currency { get; set; }
        public static WeightUnit WeightUnit { get; set; }

        public static bool IsSelmefen { get; set; }
    }
}
