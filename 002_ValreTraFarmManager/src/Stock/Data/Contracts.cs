/*
 * Stock transaction direction, in or out, and five status values.
 */
namespace ValreTra.FarmManager.Stock.Data
{
    public enum StockTransactionDirection { In, Out }
    public enum StockTransactionStatus {Ordered, Pending ,Verified, Invoiced, Complete}
}
