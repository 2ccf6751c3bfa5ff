using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// Lists every class map of the stock module: contacts, stock transactions, stock takes and
    /// docket references.
    /// </summary>
    class StockSchema : DbSchema
    {
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new ContactDataMap();
            yield return new ContactProductDataMap();
            yield return new StockTransactionDataMap();
            yield return new StockTransactionDetailDataMap();
            yield return new StockTransactionTotalDataMap();
            yield return new StockDataMap();
            yield return new StockDetailDataMap();
            yield return new DocketReferenceMap();
        }
    }
}
