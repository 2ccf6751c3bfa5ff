namespace ValreTra.FarmManager.Common.Modularity
{
    public interface IModule
    {
        /// <summary>
        /// Performs module defined Initialisation, including registration of services, events etc.
        /// Called once as soon as the module is instantiated
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called once...either immediately if initialized before application loaded,
        /// otherwise called when application becomes loaded
        /// </summary>
        void Start();
    }
}
