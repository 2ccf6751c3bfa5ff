/*
 * Parameterless request for the next docket reference of this device.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GenerateReferenceNumberRequest : Request
    {
    }
}
