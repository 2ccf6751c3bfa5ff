/*
 * Home menu entry that can run itself and may hold nested child actions.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Shell
{
    public interface IHomeAction
    {
        string Name { get; }
        void Execute();
        bool HasActions { get; }
        List<IHomeAction> Actions { get; }
        string Description { get; }
    }
}
