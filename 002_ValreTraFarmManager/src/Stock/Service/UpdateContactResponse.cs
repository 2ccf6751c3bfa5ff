/*
 * Empty result returned once a contact update has been saved.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateContactResponse : Response
    {
    }
}
