/*
 * Code-behind for the HUD view, plus its view model. The view model holds the message text and
 * whether the spinner animation shows. MessageHud sets both of these through SetMessage.
 */
using System.Windows.Controls;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Controls
{
    /// <summary>
    /// Interaction logic for MessageHudView.xaml
    /// </summary>
    public partial class MessageHudView : UserControl
    {
        #region Constructor

        public MessageHudView()
        {
            InitializeComponent();
        }

        #endregion
    }

    public class MessageHudViewModel : ModalViewModelBase
    {
        private string message;
        private bool showAnimation;

        public MessageHudViewModel()
        {
            // Every HUD starts with an empty title and CloseButton turned off.
            DisplayName = "";
            CloseButton = false;
        }

        public void SetMessage(string message, HudIcon icon)
        {
            Message = message;
            // Only Spinner turns the animation on. Tick, Cross and None turn it off, and any other
            // enum value leaves it unchanged.
            switch (icon)
            {
                case HudIcon.Spinner:
                    ShowAnimation = true;
                    break;
                case HudIcon.Tick:
                    ShowAnimation = false;
                    break;
                case HudIcon.Cross:
                    ShowAnimation = false;
                    break;
                case HudIcon.None:
                    ShowAnimation = false;
                    break;
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                // A change notice is raised on every set, even when the value is the same.
                NotifyOfPropertyChange(() => Message);
            }
        }

        public bool ShowAnimation
        {
            get => showAnimation;
            set
            {
                showAnimation = value;
                NotifyOfPropertyChange(() => ShowAnimation);
            }
        }
    }
}
