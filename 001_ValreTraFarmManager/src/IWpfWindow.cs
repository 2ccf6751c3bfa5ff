/*
 * Lets a window return its content to a given screen.
 */
namespace ValreTra.FarmManager
{
    using global::Caliburn.Micro;

    public interface IWpfWindow
    {
        void ContentPopBackToView(IScreen screen);
    }
}
