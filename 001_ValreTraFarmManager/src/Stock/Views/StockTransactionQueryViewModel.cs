/*
 * Queries stock transactions by date range and direction and shows the results through a shared
 * collection view. The filter values, the result list and the view are static, so every instance
 * sees the same filters and rows, and they survive the view being shown again. Changing a date or
 * the direction triggers Load, which calls the LoadRecords delegate; the caller answers by passing
 * the rows to Show, which refills the list and refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class StockTransactionQueryViewModel : ViewModelBase, IStockTransactionQueryView
    {
        private static DateTime fromDate;
        private static DateTime toDate;
        private static readonly ICollectionView view;
        private static readonly List<StockTransactionQueryDetail> details = new List<StockTransactionQueryDetail>();
        private static StockTransactionDirection direction = StockTransactionDirection.Out;

        static StockTransactionQueryViewModel()
        {
            fromDate = DateTime.Now.Date;
            toDate = DateTime.Now.Date;
            // The default view wraps a plain list that raises no change events, so Show has to
            // refresh it by hand.
            view = CollectionViewSource.GetDefaultView(StockTransactionQueryViewModel.details);
        }

        public override string Title => Properties.Resources.TRANSACTION_QUERY;

        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
            // LoadRecords must be set before Show, or this first load does nothing.
            Load();
        }

        public Action<DateTime, DateTime, StockTransactionDirection> LoadRecords { get; set; }

        public void Show(List<StockTransactionQueryDetail> loadedDetails)
        {
            // The clear and refill run while refresh is deferred, so the view does not update
            // against a half-filled list.
            using (view.DeferRefresh())
            {
                details.Clear();
                details.AddRange(loadedDetails);
            }
            // Refresh reads the new contents of the list, since the list itself never reports a
            // change.
            view.Refresh();
        }

        public StockTransactionDirection Direction
        {
            get => direction;
            set
            {
                if (value == direction)
                {
                    return;
                }

                direction = value;
                NotifyOfPropertyChange(() => Direction);
                Load();
            }
        }

        /// <summary>
        /// A new list is built on each read, holding Out before In.
        /// </summary>
        public List<StockTransactionDirection> Directions => new List<StockTransactionDirection>
        {
            StockTransactionDirection.Out,
            StockTransactionDirection.In
        };

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                if (value.Equals(fromDate))
                {
                    return;
                }

                fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
                Load();
            }
        }

        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (value.Equals(toDate))
                {
                    return;
                }

                toDate = value;
                NotifyOfPropertyChange(() => ToDate);
                Load();
            }
        }

        public ICollectionView View => view;

        private void Load()
        {
            // A range whose start is after its end does not load and leaves the old rows on
            // screen; equal dates query a single day.
            if (FromDate.Date <= ToDate.Date)
            {
                LoadRecords?.Invoke(FromDate.Date, ToDate.Date, Direction);
            }
        }
    }
}
