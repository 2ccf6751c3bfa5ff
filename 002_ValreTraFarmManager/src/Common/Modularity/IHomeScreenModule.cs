/*
 * Home screen module contract: name, description and visibility, an Updated event, and optional
 * child actions listed through GetChildActions.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Shell;

namespace ValreTra.FarmManager.Common.Modularity
{
    public interface IHomeScreenModule : IModule
    {
        string Name { get; }

        string Description { get; }

        bool Visible { get; }

        event Action Updated;

        bool HasChildItems { get; }

        List<IHomeAction> GetChildActions();
    }
}
