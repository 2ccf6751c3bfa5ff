/*
 * Shows one stock transaction and offers four callbacks (delete, verify, update and save grading),
 * each receiving a StockTransactionData.
 */
using System;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IDespatchRecordView : IView
    {
        void Show(StockTransactionData record);
        Action<StockTransactionData> DeleteAction { get; set; }
        Action<StockTransactionData> VerifyAction { get; set; }
        Action<StockTransactionData> UpdateAction { get; set; }
        Action<StockTransactionData> SaveGradingAction { get; set; }
    }
}
