/*
 * Returns the distinct team names of active pickers, in the order the query sorts them.
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetTeamsRequest : Request
    {

    }

    public class GetTeamsRequestHandler : DatabaseRequestHandler<GetTeamsRequest, GetTeamsResponse>
    {
        public GetTeamsRequestHandler(IDatabase database)
            : base(database)
        {
            this.ReadOnly = true;
        }

        public class Team
        {
            public string Name { get; set; }
        }

        public override GetTeamsResponse Handle(GetTeamsRequest request)
        {
            GetTeamsResponse response = new GetTeamsResponse();
            // Team only maps the "Name" column alias. The names are appended to the list the
            // response already holds.
            response.Teams.AddRange(Database.Query<Team>(@" SELECT DISTINCT PKR_TEAM as Name FROM Picker WHERE PKR_ACTIVE=? ORDER BY PKR_TEAM", true).Select(t => t.Name).
                ToList());


            return response;
        }
    }

    public class GetTeamsResponse : Response
    {
        /// <summary>
        /// Teams starts as an empty list and has a private setter, so callers get an empty list
        /// rather than null when no team is found.
        /// </summary>
        public GetTeamsResponse() 
        {
            this.Teams = new List<string>();
        }

        public List<string> Teams { get; private set; }
    }
}
