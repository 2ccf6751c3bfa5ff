/*
 * Base for modal view models; each one starts with the close button shown and the back button
 * hidden.
 */
namespace ValreTra.FarmManager.UI
{
    public abstract class ModalViewModelBase : ViewModelBase, IModalScreen
    {
        public ModalViewModelBase()
        {
            CloseButton = true;
            BackButton = false;
        }

        public bool CloseButton { get; set; }

        public bool BackButton { get ; set ; }
    }
}
