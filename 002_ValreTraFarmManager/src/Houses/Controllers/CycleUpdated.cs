namespace ValreTra.FarmManager.Houses.Controllers
{
    /// <summary>
    /// Event with no payload, published after a cycle update or delete. CycleHomeController reloads
    /// its cycles when it arrives.
    /// </summary>
    public class CycleUpdated
    {
    }
}
