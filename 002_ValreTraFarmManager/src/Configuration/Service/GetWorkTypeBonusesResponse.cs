/*
 * Holds the bonuses found for one work type, sorted by description. The handler returns an empty
 * list when nothing matches.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetWorkTypeBonusesResponse : Response
    {
        public List<IWorkTypeBonus> Bonuses { get; set; }
    }
}
