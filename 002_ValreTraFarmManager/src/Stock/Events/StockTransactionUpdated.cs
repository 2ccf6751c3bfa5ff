using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Events
{
    /// <summary>
    /// The event that is sent when a stock transaction is updated.
    /// </summary>
    public class StockTransactionUpdated
    {
        public StockTransactionData Transaction { get; private set; }

        /// <summary>
        /// Holds the reference passed in, so later changes show here.
        /// </summary>
        public StockTransactionUpdated(StockTransactionData transaction)
        {
            this.Transaction = transaction;
        }
    }
}
