using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValreTra.FarmManager.Common
{
    /// <summary>
    /// A country a picker can be from, by its two-letter code, as the system's cultures know them.
    /// </summary>
    public class Country
    {
        public string TwoLetterCode { get; private set; }

        public string Name { get; private set; }

        public static IEnumerable<Country> List { get; } = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => new RegionInfo(c.Name))
            .GroupBy(r => r.TwoLetterISORegionName)
            .Select(g => new Country { TwoLetterCode = g.Key, Name = g.First().EnglishName })
            .OrderBy(c => c.Name)
            .ToList();
    }
}
