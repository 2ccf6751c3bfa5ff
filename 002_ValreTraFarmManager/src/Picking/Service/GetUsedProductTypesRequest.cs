/*
 * Carries the ProductTypeType kind to look up, settable only through the constructor because the
 * Type setter is private.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetUsedProductTypesRequest : Request
    {
        public ProductTypeType Type { get; private set; }

        public GetUsedProductTypesRequest(ProductTypeType type)
        {
            this.Type = type;
        }
    }
}
