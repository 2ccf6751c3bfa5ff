using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Planning.Data
{
    /// <summary>
    /// Lists the tables the planning module adds to the local database.
    /// </summary>
    public class PlanningSchema : DbSchema
    {
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new CropPlanMap();
            yield return new CropPlanDetailMap();
            yield return new ContactForecastMap();
        }
    }
}
