/*
 * Carries no data; SaveCropPlanRequestHandler returns it after all writes and tracked changes.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCropPlanResponse : Response
    {

    }
}
