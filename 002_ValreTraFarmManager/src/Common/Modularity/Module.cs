/*
 * An abstract IModule base. Subclasses must supply both Initialize and Start.
 */
namespace ValreTra.FarmManager.Common.Modularity
{
    public abstract class Module : IModule
    {
        #region IModule implementation

        public abstract void Initialize();

        public abstract void Start();

        #endregion
    }
}
