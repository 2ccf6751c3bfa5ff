using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Empty acknowledgement of a break delete.
    /// </summary>
    public class DeleteWorkTypeBreakResponse : Response
    {
    }
}
