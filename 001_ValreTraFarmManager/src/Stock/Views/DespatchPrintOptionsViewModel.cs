/*
 * Collects print options for despatch documents in a modal, then builds a flow document and sends
 * it to a print preview or an export. The first Show sets up a single-customer document; the
 * second sets up an overview of many transactions with a total. The isOverview flag chosen by the
 * last Show decides which builder runs and whether the page is portrait (single customer) or
 * landscape (overview). Both builders receive this view model along with the stored dates,
 * direction flag and data.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.UI;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Stock.Views
{
    public class DespatchPrintOptionsViewModel : ModalViewModelBase
    {
        private StockTransactionTotalWrapper customer;
        private DateTime fromDate;
        private DateTime toDate;
        private bool receipts;
        private StockTransactionTotalWrapper total;
        private List<StockTransactionTotalWrapper> transactions;
        private bool isOverview;

        public void Show(StockTransactionTotalWrapper customer, bool canShowValue, DateTime fromDate, DateTime toDate, bool receipts)
        {
            AllowChooseProductPercent = false;
            // Both Show overloads set every mode field, so state left by the other overload does
            // not decide the document type.
            isOverview = false;
            this.fromDate = fromDate;
            this.toDate = toDate;
            this.receipts = receipts;
            this.customer = customer;
            ShowWeight = true;
            ShowUnits = true;
            ShowCrates = false;
            CanShowWeight = false;
            CanIncludeValue = canShowValue;
            // This overload does not set IncludeValue itself, so an earlier choice is kept unless
            // values are not allowed.
            if (!CanIncludeValue)
            {
                IncludeValue = false;
            }

            shell.ShowInModal(this, true);
        }

        public bool CanShowWeight { get; set; }

        public void Show(bool receipts, DateTime fromDate, DateTime toDate, StockTransactionTotalWrapper totalWrapper,
            List<StockTransactionTotalWrapper> transactions, bool canShowValue, bool showValue)
        {
            isOverview = true;
            AllowChooseProductPercent = true;
            this.receipts = receipts;
            this.fromDate = fromDate;
            this.toDate = toDate;
            total = totalWrapper;
            this.transactions = transactions;
            ShowProductPercent = true;
            ShowWeight = true;
            ShowUnits = true;
            ShowCrates = false;
            CanShowWeight = true;
            // The caller's preference is applied first and then forced off when values may not be
            // shown.
            IncludeValue = showValue;
            CanIncludeValue = canShowValue;
            if (!CanIncludeValue)
            {
                IncludeValue = false;
            }
            shell.ShowInModal(this, true);
        }

        public bool CanIncludeValue { get; set; }

        public bool IncludeValue { get; set; }

        public bool AllowChooseProductPercent { get; set; }

        public bool ShowProductPercent { get; set; }

        public bool ShowWeight { get; set; }
        public bool ShowUnits { get; set; }
        public bool ShowCrates { get; set; }

        private FlowDocument Build()
        {
            // Without a customer or its totals this returns null, and Print or Export receive that
            // null as their document.
            if (customer != null && customer.StockTransactionTotal != null)
            {
                var builder = new DespatchDocumentBuilder(this);
                return builder.BuildDocument(customer, CanIncludeValue, IncludeValue, fromDate, toDate, receipts);
            }

            return null;
        }

        private FlowDocument BuildOverviewDocument()
        {
            // The overview needs a total and at least one transaction; an empty list yields null.
            if (total != null && transactions != null && transactions.Count > 0)
            {
                var builder = new DespatchListDocumentBuilder(this);
                return builder.BuildDocument(receipts, fromDate, toDate, total, transactions);
            }

            return null;
        }

        public void Cancel()
        {
            Close();
            shell.CloseModalView(true);
        }

        public void Print()
        {
            // Print and Export build a fresh document on each call with the same choice of builder
            // and orientation.
            var document = isOverview ? BuildOverviewDocument() : Build();
            var previewer = new PrintPreview();
            previewer.Show(document, isOverview ? PageOrientation.Landscape : PageOrientation.Portrait, true);
        }

        public void Export()
        {
            var document = isOverview ? BuildOverviewDocument() : Build();
            Exporter.Export(document, isOverview ? PageOrientation.Landscape : PageOrientation.Portrait);

        }
    }
}
