namespace ValreTra.FarmManager.Planning.Controllers
{
    /// <summary>
    /// Published after a crop plan is saved or deleted, so the plan list reloads.
    /// </summary>
    public class CropPlanUpdated
    {
    }
}
