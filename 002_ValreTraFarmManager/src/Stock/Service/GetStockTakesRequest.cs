/*
 * Requests every stock take, with no filters.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTakesRequest : Request
    {
    }
}
