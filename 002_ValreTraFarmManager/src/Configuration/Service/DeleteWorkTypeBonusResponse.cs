using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Empty acknowledgement of a bonus delete.
    /// </summary>
    public class DeleteWorkTypeBonusResponse : Response
    {
    }
}
