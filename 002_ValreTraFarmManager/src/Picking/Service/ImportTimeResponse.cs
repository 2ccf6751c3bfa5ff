/*
 * Empty response returned after a time import.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class ImportTimeResponse : Response
    {
    }
}
