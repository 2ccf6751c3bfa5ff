namespace ValreTra.FarmManager.Picking.Service
{
    /// <summary>
    /// Empty response returned after the whole batch is saved.
    /// </summary>
    public class UpdatePickingRecordsResponse : Infrastructure.ServiceLayer.Response
    {
    }
}
