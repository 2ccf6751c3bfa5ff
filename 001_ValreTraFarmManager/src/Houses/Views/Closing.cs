/*
 * An empty message type: Back in the filter view model publishes one after closing.
 */
namespace ValreTra.FarmManager.Houses.Views
{
    public class Closing
    {
    }
}
