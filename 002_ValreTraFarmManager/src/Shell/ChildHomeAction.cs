/*
 * A leaf home menu entry: it has no nested actions, and when executed it passes itself to the
 * callback it was built with.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// A module's home menu entry that runs its action when chosen.
    /// </summary>
    public class ChildHomeAction : IHomeAction
    {
        /// <summary>
        /// The callback is called with the entry itself, so it can read Name and Description.
        /// </summary>
        private readonly Action<ChildHomeAction> action;

        public ChildHomeAction(string name, string description, Action<ChildHomeAction> action)
        {
            Name = name;
            Description = description;
            this.action = action;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public bool HasActions => false;

        /// <summary>
        /// Each read builds a new empty list.
        /// </summary>
        public List<IHomeAction> Actions => new List<IHomeAction>();

        public void Execute()
        {
            action(this);
        }
    }
}
