/*
 * Shows the daily picking overview as generated HTML in an embedded browser and reports each
 * change of date, view option or value display through DateSelected, so whoever set that delegate
 * can reload. Data comes back through Show, which renders it into the same browser the view hosts,
 * and Print opens that browser's print preview. SetDate pushes state in without raising
 * DateSelected. Display checks a permission to decide whether authentication must pass before the
 * view is shown.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System.Windows.Forms;
using ValreTra.FarmManager.Shell;

namespace ValreTra.FarmManager.Picking.Views
{
    public class OverviewViewModel : ViewModelBase, IOverviewView
    {
        private readonly IPermissionsService permissions;
        private DateTime date;
        private ProductViewOption viewOption;
        private bool canShowValue;
        private bool showValue;
        private readonly Printer printer = new Printer("DailyPickTemplate.html", (wb) => { });
        private readonly WebBrowser wb = new WebBrowser();

        public OverviewViewModel(IPermissionsService permissions)
        {
            this.permissions = permissions;

            ViewOptions = new List<ProductViewOption>
            {
                ProductViewOptions.Punnets,
                ProductViewOptions.Crates
            };
        }

        public override string Title => ValreTra.FarmManager.Locale.Current.GetText("PICKING_OVERVIEW");

        public DateTime Date
        {
            get => date;
            set
            {
                // The setter raises no property change for Date; it only reports the new date
                // along with the current view option and value flag.
                if (date.Equals(value)) return;
                date = value;
                DateSelected?.Invoke(value, viewOption, showValue);
            }
        }

        public ProductViewOption ViewOption
        {
            get { return viewOption; }
            set
            {
                if (Equals(value, viewOption)) return;
                viewOption = value;
                NotifyOfPropertyChange(() => ViewOption);
                DateSelected?.Invoke(date, viewOption, showValue);
            }
        }

        public bool CanShowValue
        {
            get { return canShowValue; }
            set
            {
                if (value == canShowValue) return;
                canShowValue = value;
                NotifyOfPropertyChange(() => CanShowValue);
            }
        }

        public List<ProductViewOption> ViewOptions { get; set; }

        public WebBrowser WebBrowser => wb;

        public void Display()
        {
            string userGroup;
            // When the permission service asks for authentication it also names the user group
            // passed to the login prompt; otherwise the view is shown directly.
            bool authenticate = permissions.ShouldAuthenticate("Picking/PickingOverview/Start", out userGroup);
            if (authenticate)
            {
                var auth = new AuthenticateViewModel();
                auth.Show((valid) =>
                {
                    if (valid)
                    {
                        shell.ResetContentPanel();
                        shell.ShowInContentPanel(this);
                    }
                }, userGroup);
            }
            else
            {
                shell.ResetContentPanel();
                shell.ShowInContentPanel(this);
            }
        }

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so bound controls refresh without
        /// DateSelected firing again.
        /// </summary>
        public void SetDate(DateTime d, ProductViewOption viewOption, bool showValue)
        {
            this.date = d;
            this.viewOption = viewOption;
            this.showValue = showValue;
            NotifyOfPropertyChange("Date");
            NotifyOfPropertyChange("ViewOption");
            NotifyOfPropertyChange("ShowValue");
        }

        public void Show(string data)
        {
            // Renders into the browser that OverviewView placed in its host, so the view shows the
            // result and Print previews it.
            printer.Generate(data, wb);
        }

        public bool ShowValue
        {
            get { return showValue; }
            set
            {
                if (value == showValue) return;
                showValue = value;
                NotifyOfPropertyChange(() => ShowValue);
                DateSelected?.Invoke(date, viewOption, showValue);
            }
        }

        public void Print()
        {
            wb.ShowPrintPreviewDialog();
        }

        public Action<DateTime, ProductViewOption, bool> DateSelected { get; set; }

        public bool CanEdit
        {
            // Queried on every read; the setter ignores assignments.
            get => permissions.IsAllowed("Picking/RecordPicking/Show", true);
            set { }
        }

	    public void Edit()
	    {
	        // The date goes into the query string through its default string form.
	        UI.Navigator.Go($"Picking/RecordPicking/Show?date={date}");
	    }
	}
}
