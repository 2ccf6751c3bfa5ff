/*
 * Opens a single pay record in an edit view and sends its save or delete to the request
 * dispatcher. Edit shows the view and loads the record by id. AfterViewCreate then binds the
 * view's Save and Delete callbacks. Each handler closes the view once the dispatcher responds. A
 * static flag is set in AfterViewCreate and cleared in BeforeViewDestroy, so it is shared by every
 * instance.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
	public class PayRecordController : Controller<IPayRecordView>
	{
		private readonly IRequestDispatcher dispatcher;

		/// <summary>
		/// Static, so while any instance's view is alive, Edit on any instance returns without
		/// doing anything.
		/// </summary>
		private static bool shown;

		public PayRecordController(IRequestDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Edit(Guid id)
		{
			if (shown)
			{
				return;
			}

			View.Show();
			LoadPayRecordRequest request = new LoadPayRecordRequest(id);
			dispatcher.Execute<LoadPayRecordRequest, LoadPayRecordResponse>(request, (req, res, ex) =>
			{
				if (res != null && res.Record != null)
				{
					// The view stays shown but empty if the load fails or returns no record.
					View.Display(res.Record, res.Picker, res.Products, res.WorkType);
				}
			});
		}

		protected override void AfterViewCreate()
		{
			shown = true;
			base.AfterViewCreate();

			View.Save = HandleSave;
			View.Delete = HandleDelete;
		}

		protected override void BeforeViewDestroy()
		{
			shown = false;
			base.BeforeViewDestroy();
			View.Save = null;
			View.Delete = null;
		}

		private void HandleSave(PayRecordData data, List<PayRecordDetailData> toDelete)
		{
			// The single edited record is wrapped in a list, and the detail rows the view marked
			// for removal go in the same request.
			UpdatePayRecordRequest request = new UpdatePayRecordRequest(new List<PayRecordData> { data }, toDelete, true);
			dispatcher.Execute<UpdatePayRecordRequest, UpdatePayRecordResponse>(request, (req, res, ex) =>
			{
				if (IsViewAssigned)
				{
					View.Close();
				}
			});
		}

		private void HandleDelete(PayRecordData data)
		{
			// Only the record's Guid is sent; the rest of the data is ignored.
			DeletePayRecordRequest request = new DeletePayRecordRequest { RecordGuid = data.Guid };
			dispatcher.Execute<DeletePayRecordRequest, DeletePayRecordResponse>(request, (req, res, ex) =>
			{
				if (IsViewAssigned)
				{
					View.Close();
				}
			});
		}
	}
}
