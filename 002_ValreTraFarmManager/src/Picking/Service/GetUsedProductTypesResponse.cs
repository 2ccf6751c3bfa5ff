/*
 * Carries the types GetUsedProductTypesRequestHandler found in use, in the order it found them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetUsedProductTypesResponse : Response
    {
        public List<ProductType> ProductTypes { get; set; }
    }
}
