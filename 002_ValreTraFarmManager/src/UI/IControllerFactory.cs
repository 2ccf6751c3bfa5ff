/*
 * Builds an IController from a dictionary of string parameters.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.UI
{
    public interface IControllerFactory 
    {
        IController Create(Dictionary<string, string> parameters);
    }
}
