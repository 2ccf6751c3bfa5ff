using System.Collections.Generic;

namespace ValreTra.FarmManager.Common.Modularity
{
    /// <summary>
    /// Each call returns the modules it creates.
    /// </summary>
    public interface IModuleLoader 
    {
        /// <summary>
        /// Loads and instantiates any modules defined in this module libraries assembly
        /// </summary>
        /// <returns></returns>
        List<IModule> Load();
    }
}
