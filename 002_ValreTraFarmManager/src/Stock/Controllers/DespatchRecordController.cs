/*
 * Shows one stored stock transaction and handles its delete, edit, verify and grading-save
 * actions. Show parses the id into the guid field. The StockTransactionUpdated and
 * StockTransactionDeleted handlers compare against that field so they react only to this
 * transaction: an update redraws the view and a delete closes it. Edit is handed to the dispatch
 * form by navigation, while the other actions go straight to the request dispatcher.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class DespatchRecordController : Controller<IDespatchRecordView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator aggregator;

        /// <summary>
        /// Set only by Show and read by the event handlers to pick out events for the displayed
        /// transaction.
        /// </summary>
        private Guid guid;

        public DespatchRecordController(IRequestDispatcher dispatcher, IEventAggregator aggregator)
        {
            this.dispatcher = dispatcher;
            this.aggregator = aggregator;
        }

        public void Show(string id)
        {
            // A null or empty id leaves the view unshown and guid unchanged.
            if (string.IsNullOrEmpty(id)) return;

            // Guid.Parse throws FormatException on a malformed id, before the view is shown.
            guid = Guid.Parse(id);

            View.Show();

            dispatcher.Execute<LoadStockTransactionRequest, LoadStockTransactionResponse>(
                new LoadStockTransactionRequest(guid),
                (req, res, ex) =>
                {
                    // A failed or empty load closes the view instead of leaving a blank record on
                    // screen.
                    if (!IsViewAssigned || ex != null || res.Transaction == null)
                    {
                        if (IsViewAssigned) View.Close();
                        return;
                    }

                    View.Show(res.Transaction);


                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.DeleteAction = Delete;
            View.UpdateAction = Update;
            View.VerifyAction = Verify;
            View.SaveGradingAction = Save;

            // Both events are delivered on the UI thread because their handlers show or close the
            // view.
            aggregator.Subscribe<StockTransactionUpdated>(Updated, ThreadOption.UIThread);
            aggregator.Subscribe<StockTransactionDeleted>(Deleted, ThreadOption.UIThread);
        }

        void Save(StockTransactionData txn)
        {
            // The grading save passes empty delete lists, so this update removes no detail rows or
            // totals.
            dispatcher.Execute<UpdateStockTransactionRequest, UpdateStockTransactionResponse>(
                new UpdateStockTransactionRequest(txn, 
                                                  new System.Collections.Generic.List<StockTransactionDetailData>(),
                                                  new System.Collections.Generic.List<StockTransactionTotalData>(),
                                                  SyncDirection.Up),
                (req, res, ex) =>
                {
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Stock transaction was not updated");
                });
        }

        void Verify(StockTransactionData obj)
        {
            // Verification is skipped for an invoiced transaction, with no message to the user.
            if (obj.Status != StockTransactionStatus.Invoiced)
            {
                dispatcher.Execute<VerifyStockTransactionRequest, VerifyStockTransactionResponse>(
                    new VerifyStockTransactionRequest(obj),
                    (req, res, ex) =>
                    {

                    });
            }
        }

        void Update(StockTransactionData obj)
        {
            // Editing is allowed only before verification or invoicing; for those two statuses the
            // action does nothing. The route matches AddDispatchController.StartUpdate(Guid
            // transactionGuid).
            if (obj.Status != StockTransactionStatus.Verified && obj.Status != StockTransactionStatus.Invoiced)
            {
                Navigator.Go("Stock/AddDispatch/StartUpdate?transactionGuid={0}", obj.Guid);
            }
        }

        void Delete(StockTransactionData obj)
        {
            dispatcher.Execute<DeleteStockTransactionRequest, DeleteStockTransactionResponse>(
                new DeleteStockTransactionRequest(obj),
                (req, res, ex) =>
                {

                });
        }

        void Deleted(StockTransactionDeleted deleted)
        {
            // Compares against the guid set by Show, so deletes of other transactions are ignored.
            if (IsViewAssigned && guid == deleted.Transaction.Guid) View.Close();
        }

        void Updated(StockTransactionUpdated updated)
        {
            if (IsViewAssigned && guid == updated.Transaction.Guid)
            {
                // The event carries the updated transaction, so the view is redrawn without
                // another load request.
                View.Show(updated.Transaction);
            }
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.DeleteAction = null;
            View.UpdateAction = null;
            View.VerifyAction = null;
            View.SaveGradingAction = null;

            aggregator.Unsubscribe<StockTransactionUpdated>(Updated);
            aggregator.Unsubscribe<StockTransactionDeleted>(Deleted);
        }
    }
}
