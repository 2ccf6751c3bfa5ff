/*
 * Base for options whose display Name is computed by a subclass's GetName on every read.
 */
namespace ValreTra.FarmManager.Picking.Views
{
    public abstract class ViewOption
    {
        protected abstract string GetName();
        public string Name { get { return GetName(); } }
    }
}
