/*
 * Lists the distinct category names of active products, in the alphabetical order produced by the
 * query.
 */
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetProductCategoriesRequest : Request
    { 
    }

    public class GetProductCategoriesRequestHandler :  DatabaseRequestHandler<GetProductCategoriesRequest, GetProductCategoriesResponse>
    {
        public GetProductCategoriesRequestHandler(IDatabase database)
            : base(database)
        {
            this.ReadOnly = true;
        }


        public override GetProductCategoriesResponse Handle(GetProductCategoriesRequest request)
        { 
            var response = new GetProductCategoriesResponse();
            // Null, empty and whitespace-only categories are removed after the query. Where and
            // Select keep the SQL ordering.
            response.Categories = Database.Query<Category>("SELECT DISTINCT PRD_CATEGORY as Name FROM Product WHERE PRD_ACTIVE=? ORDER BY PRD_CATEGORY", true).Where(c => !string.IsNullOrWhiteSpace(c.Name)).Select(c => c.Name).ToList();
            return response;
        }


    }

    /// <summary>
    /// Exists only as the mapping target for the "Name" column alias in the category query.
    /// </summary>
    public class Category
    {
        public string Name { get; set; }
    }

    public class GetProductCategoriesResponse : Response
    {
        public List<string> Categories { get; set; } 
    }
}
