/*
 * Lists packaging items and raises SaveStock carrying a single PackagingStockData entry.
 */
using ValreTra.FarmManager.Packaging.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Packaging.Views
{
    public interface IPackagingStockView : UI.IView
    {
        void ShowStock(List<PackagingData> packaging);
        event Action<PackagingStockData> SaveStock;
    }
}
