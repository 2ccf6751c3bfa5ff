/*
 * Shows the time import view, fills it with active pickers, and turns each Import event from the
 * view into an ImportTimeRequest. Show attaches the Import handler and BeforeViewDestroy detaches
 * it.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Controllers
{
    public class ImportTimeController : Controller<IImportTimeView>
    {
        private readonly IRequestDispatcher dispatcher;

        public ImportTimeController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Show()
        {
            View.Show();

            // Added on every Show call, so showing twice without destroying the view in between
            // attaches the handler twice.
            View.Import += Import;
            dispatcher.Execute(new GetPickersRequest{ ActiveOnly = true },
                (req, res, ex) =>
                {
                    // A destroyed view or a failed picker request leaves the view without a picker
                    // list.
                    if (!IsViewAssigned || ex != null) { return; }
                    View.Show(res.Pickers);
                });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.Import -= Import;
        }

        private void Import(DateTime date, List<Tuple<PickerData, int>> data)
        {
            // Date drops the time of day, so 14:30 on a given day is sent as midnight of that day.
            var req = new ImportTimeRequest(date.Date, data);
            dispatcher.Execute(req,
                (rq, res, ex) =>
                {
                    // A failed import is only logged; the view gets no message.
                    if (ex != null)
                        LogManager.Log<ImportTimeController>(ex);
                });
        }

       
    }
}
