/*
 * Runs a route from string parameters and returns an object.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.UI
{       
    public interface IRouteHandler 
    {
        object Execute(Dictionary<string, string> parameters);
    }
}
