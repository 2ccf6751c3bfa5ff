/*
 * Dispatch editor: Show loads a transaction with a show-prices flag, or opens by a receipt flag
 * and a show-value flag. Customers, products, the selected customer and a reference are set
 * separately. Add, Update and Delete hand the transaction back, Update with detail and total lines
 * too.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IAddDispatchView : IView
    {
        void Show(StockTransactionData transaction, bool showPrices);
        void SetCustomers(List<ContactData> customers);
        void SetProducts(List<ProductData> products);
        Action<StockTransactionData> Add { get; set; }
        Action<StockTransactionData, List<StockTransactionDetailData>, List<StockTransactionTotalData>> Update { get; set; }
        Action<StockTransactionData> Delete { get; set; }
        void SetSelectedCustomer(Guid customerGuid);

        void Show(bool receipt, bool showValue);
        void SetReference(string reference);
    }
}
