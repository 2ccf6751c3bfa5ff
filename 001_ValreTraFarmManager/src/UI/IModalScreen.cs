/*
 * Back and close button flags for a screen shown as a dialog.
 */
namespace ValreTra.FarmManager.UI
{
    public interface IModalScreen
    {
        bool CloseButton { get; set; }

        bool BackButton { get; set; }
    }
}
