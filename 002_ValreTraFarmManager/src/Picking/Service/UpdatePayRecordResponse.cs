/*
 * Empty result returned once the records are saved and their changes are tracked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePayRecordResponse : Response
    {
    }
}
