using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Events
{
    /// <summary>
    /// The event that is sent when a stock transaction is added.
    /// </summary>
    public class StockTransactionAdded
    {
        public StockTransactionData StockTransactionData { get; private set; }

        /// <summary>
        /// Holds the reference passed in, so later changes to it show here.
        /// </summary>
        public StockTransactionAdded(StockTransactionData stockTransactionData)
        {
            this.StockTransactionData = stockTransactionData;
        }
    }
}
