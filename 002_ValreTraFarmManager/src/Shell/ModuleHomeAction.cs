using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;

namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// A module on the home screen: it holds the module's own entries as its nested actions.
    /// </summary>
    public class ModuleHomeAction : IHomeAction
    {
        private readonly IHomeScreenModule module;

        public ModuleHomeAction(IHomeScreenModule module)
        {
            this.module = module;
        }

        public string Name => module.Name;

        public string Description => module.Description;

        public bool HasActions => module.HasChildItems;

        public List<IHomeAction> Actions => module.GetChildActions();

        /// <summary>
        /// Choosing a module opens nothing by itself: its nested actions do.
        /// </summary>
        public void Execute()
        {
        }
    }
}
