/*
 * Plugs the stock area into the application: it registers the stock database schema during
 * initialization and supplies the home-screen entries for the stock screens. Home actions are
 * built by GetChildActions from permission checks and kept in a list for later calls; each action
 * navigates to a fixed route. Visible reads the same list, so asking for Visible is enough to
 * build it.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock
{
	public class StockModule : Module, IHomeScreenModule
	{		
		public override void Initialize()
		{
			// Registered as transient under a key equal to StockSchema's full type name, so each
			// resolve gives a new instance and the key tells it apart from other IDbSchema
			// registrations.
			Container.Current.Register<IDbSchema, StockSchema> 
                (Infrastructure.Lifestyle.Transient, typeof(StockSchema).ToString());
		}

		public override void Start()
		{
		}

        #region IHomeScreenModule

        /// <summary>
        /// Holds the home actions built by GetChildActions; nothing here clears it, so once filled
        /// it is reused and the permission checks are not repeated.
        /// </summary>
        private readonly List<IHomeAction> actions = new List<IHomeAction>();

        public event Action Updated;

        public string Name
        {
            // The name is looked up through Locale on each read, so it follows the current
            // language.
            get { return Locale.Current.GetText("STOCK"); }
        }

        public string Description
        {
            get { return String.Empty; }
        }

        public bool Visible
        {
            // The module is hidden when the user is allowed none of the stock actions; reading
            // this fills the action list as a side effect.
            get { return GetChildActions().Count > 0; }
        }

        public bool HasChildItems
        {
            get { return true; }
        }

        public List<IHomeAction> GetChildActions()
        {
            // The list is built only while empty, so if no permission check passed, all checks run
            // again on every call.
            if (actions.Count == 0)
            {
                var permissionsService = ServiceLocator.Current.GetInstance<IPermissionsService>();
                // The second argument to IsAllowed is passed with each path; for these first four
                // entries it is the constant true.
                if (permissionsService.IsAllowed("Stock/Overview/Start", true))
                {
                    // The lambda ignores its argument and calls a Show method that sends the
                    // navigator to one fixed route.
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("STOCK_OVERVIEW"),
                                       Locale.Current.GetText("STOCK_OVERVIEW_DESCRIPTION"),
                                       a => ShowStockOverview()));
                }
                if (permissionsService.IsAllowed("Stock/Dispatch/Start", true))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("DISPATCH_OVERVIEW"),
                                                    Locale.Current.GetText("DISPATCH_OVERVIEW_DESCRIPTION"),
                                                    a => ShowDispatchOverview()));
                }
                if (permissionsService.IsAllowed("Stock/Receipt/Start", true))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("RECEIPT_OVERVIEW"),
                                                    Locale.Current.GetText("RECEIPT_OVERVIEW_DESCRIPTION"),
                                                    a => ShowReceiptOverview()));
                }
                if (permissionsService.IsAllowed("Stock/TransactionQuery/Start", true))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("TRANSACTION_QUERY"),
                                                    Locale.Current.GetText("TRANSACTION_QUERY_DESCRIPTION"),
                                                    a => ShowTransactionQuery()));
                }
                // For Contacts and RaiseInvoice the second argument is not a constant but the
                // result of checking the FullAccess permission.
                if (permissionsService.IsAllowed("Stock/Contacts/Start", permissionsService.IsAllowed("FullAccess", true)))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("CONTACTS"),
                                                    Locale.Current.GetText("CONTACTS_DESCRIPTION"),
                                                    a => ShowContacts()));
                }
                if (permissionsService.IsAllowed("Stock/RaiseInvoice/Start", permissionsService.IsAllowed("FullAccess", true)))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("RAISE_INVOICE"),
                                                    Locale.Current.GetText("RAISE_INVOICE_DESCRIPTION"),
                                                    a => ShowRaiseInvoice()));
                }
            }
            // The same list instance is returned each time, so callers see the shared cached list.
            return actions;
        }

        private void ShowRaiseInvoice()
        {
            Navigator.Go("Stock/RaiseInvoice/Start");
        }

        private static void ShowStockTake()
        {
            Navigator.Go("Stock/StockTake/Show");
        }

        private static void ShowDispatch()
        {
            Navigator.Go("Stock/AddDispatch/Start");
        }

        private static void ShowContacts()
        {
            Navigator.Go("Stock/Contacts/Start");
        }

        private static void ShowStockOverview()
        {
            Navigator.Go("Stock/StockOverview/Show");
        }

        private static void ShowDispatchOverview()
        {
            Navigator.Go("Stock/Dispatch/Show");
        }

        private static void ShowReceiptOverview()
        {
            Navigator.Go("Stock/Dispatch/ShowReceipts");
        }

        private static void ShowTransactionQuery()
        {
            Navigator.Go("Stock/StockTransactionQuery/Show");
        }

        #endregion
    }
}
