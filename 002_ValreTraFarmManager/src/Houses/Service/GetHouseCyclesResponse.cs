/*
 * Response holding one house's cycle rows, in the order the handler's query returned them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseCyclesResponse : Response
    {
        public List<HouseCycleData> Cycles { get; set; }
    }
}
