/*
 * Response holding the generated reference, empty when no prefix is set.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GenerateReferenceNumberResponse : Response
    {
        public string Reference { get; set; }
    }
}
