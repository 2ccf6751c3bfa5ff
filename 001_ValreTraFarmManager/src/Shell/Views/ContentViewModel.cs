using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Shell.Views
{
    /// <summary>
    /// The content panel's first screen, shown beside the home screen's actions until one of
    /// them opens a screen of its own. It shows the brand.
    /// </summary>
    public class ContentViewModel : ViewModelBase
    {
        public Brand Brand => Brand.Current;
    }
}
