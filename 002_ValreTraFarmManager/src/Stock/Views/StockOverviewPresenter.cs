/*
 * Declares the contracts for the stock screens. Each contract extends UI.IView and receives its
 * data through Show or Set methods. User actions go back out through settable Action properties,
 * which a presenter assigns and the view invokes.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IStockOverviewView : UI.IView
    {
        void SetViewOption(Shell.ProductViewOption viewOption);
        Action<Shell.ProductViewOption> ViewOptionChanged { get; set; }
        Action<StockTransactionData> Display { get; set; }
        /// <summary>
        /// Loads the whole overview in one call: opening and closing StockData, separate in and out
        /// transaction lists, and the product list.
        /// </summary>
        void Show(StockData openingStock, List<StockTransactionData> stockInTransactions, List<StockTransactionData> stockOutTransactions, 
            StockData closingStock, List<Picking.Data.ProductData> products);
        Action<StockData, StockData> StockSelected { get; set; }
        Action<StockData> ShowCurrentStock { get; set; }
        Action<StockData> DisplayStockTake { get; set; }
        /// <summary>
        /// This second Show overload fills the view from a list of StockData alone.
        /// </summary>
        void Show(List<StockData> stockTakes);
    }
    public interface IStockRecordView : UI.IView
    {
        void Show(StockData stock);
    }
    public interface IStockTransactionQueryView : UI.IView
    {
        Action<DateTime, DateTime, StockTransactionDirection> LoadRecords { get; set; }
        void Show(List<StockTransactionQueryDetail> details);
    }

    public interface IUpdateContactView : UI.IView
    {
        void Show(ContactData contact, List<Picking.Data.ProductData> products);
        Action<ContactData, List<ContactProductData>> SaveContact { get; set; }
        Action<ContactData> DeleteContact { get; set; }
        /// <summary>
        /// The handler receives a callback that takes a bool, which it can invoke to answer the
        /// view later.
        /// </summary>
        Action<ContactData, DateTime, Action<bool>> BackdatePrices { get; set; }
    }

    public interface IStockTakeView : UI.IView
    {
        void SetLastStockTakeInfo(string message);
        void SetProducts(List<Picking.Data.ProductData> products);
        Action<StockData> Add { get; set; }
        void Show(StockData stock);
        Action<StockData> DeleteStock { get; set; }
        Action<StockData, List<StockDetailData>> UpdateStock { get; set; }
    }
}
