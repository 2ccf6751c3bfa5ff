/*
 * Three display levels: Hidden, then Peek, then Maximised.
 */
namespace ValreTra.FarmManager.UI
{
    public enum UIVisibility
    {
        Hidden,
        Peek,
        Maximised
    }
}
