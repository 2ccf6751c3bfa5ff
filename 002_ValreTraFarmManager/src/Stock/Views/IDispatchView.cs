/*
 * Dispatch list: Load fires with two dates, SetTransaction fills rows plus a products total, and
 * Display fires with a Guid.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Entities;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IDispatchView: UI.IView
    {
        void Show(bool showRecepts, bool showValueAllowed);

        event Action<DateTime, DateTime> Load;
        void SetTransaction(List<StockTransactionTotal> transactions, StockTransactionTotal products);
        event Action<Guid> Display;
    }
}
