/*
 * Runs a picking kiosk where a picker is chosen and the day's picked quantities and work times are
 * recorded. Start shows the view and loads pickers, houses and products. Entity observer
 * subscriptions, made in AfterViewCreate, reload a list whenever that entity type changes, and
 * BeforeViewDestroy ends them. Choosing an employee loads that picker's records for today. Saving
 * records sends them in one request and shows a toast on failure. FinishWork and UpdateTime both
 * go through UpdateTimes, which either edits today's last open time entry or creates a new one.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
	public class PickingKioskController : Controller<IPickingKioskView>
	{
		private readonly IRequestDispatcher dispatcher;
		private readonly IEntityObserver observer;
		/// <summary>
		/// Guid.Empty means no active subscription for that entity type.
		/// </summary>
		private Guid pickerSubscription = Guid.Empty;
		private Guid houseSubscription = Guid.Empty;
		private Guid productSubscription = Guid.Empty;

		public PickingKioskController(IRequestDispatcher dispatcher, IEntityObserver observer)
		{
			this.dispatcher = dispatcher;
			this.observer = observer;
			observer.Subscribe(typeof(PickerData), LoadPickers);
		}

		public void Start()
		{
			View.Show();
			LoadPickers();
			LoadHouses();
			LoadProducts();
		}

		protected override void AfterViewCreate()
		{
			base.AfterViewCreate();
			View.EmployeeSelected = LoadPickerData;
			View.SaveRecords = SaveRecords;
			View.FinishTime = FinishWork;
			View.UpdateTime = UpdateTime;
			pickerSubscription = observer.Subscribe(typeof(PickerData), LoadPickers);
			houseSubscription = observer.Subscribe(typeof(HouseData), LoadHouses);
			productSubscription = observer.Subscribe(typeof(ProductData), LoadProducts);
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();

			View.EmployeeSelected = null;
			View.SaveRecords = null;
			View.FinishTime = null;
			View.UpdateTime = null;
			// Each id is copied and its field cleared before Unsubscribe, so a repeated destroy
			// finds Empty and skips it.
			Guid subsciption = pickerSubscription;
			pickerSubscription = Guid.Empty;
			if (subsciption != Guid.Empty)
			{
				observer.Unsubscribe(subsciption);
			}

			subsciption = houseSubscription;
			houseSubscription = Guid.Empty;
			if (subsciption != Guid.Empty)
			{
				observer.Unsubscribe(subsciption);
			}

			subsciption = productSubscription;
			productSubscription = Guid.Empty;
			if (subsciption != Guid.Empty)
			{
				observer.Unsubscribe(subsciption);
			}
		}

		private void LoadPickers()
		{
			if (!IsViewAssigned)
			{
				return;
			}			
			dispatcher.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = true }, (req, res, ex) =>
			{
				if (!IsViewAssigned || ex != null)
				{
					return;
				}
				// Keeps only pickers with no work type or a Picking work type.
				View.ShowEmployees(res.Pickers.Where(pkr => pkr.WorkType == null || pkr.WorkType.Type == WorkTypeType.Picking).ToList());
			});
		}
		private void SaveRecords(List<PickedQuantity> records)
		{
			dispatcher.Execute<UpdatePickingRecordsRequest, UpdatePickingRecordsResponse>(new UpdatePickingRecordsRequest(records), (req, res, ex) =>
			{
				// A failed save only shows a toast; the view is not told which records were lost.
				if (ex != null)
					ServiceLocator.Current.GetInstance<IHud>().ShowToast("Picking records were not saved");
			});
		}

		private void FinishWork(PickerData obj, bool updateEndTime)
		{
			UpdateTimes(obj, true, updateEndTime);
		}

		private void UpdateTime(PickerData obj)
		{
			UpdateTimes(obj, false, true);
		}

		/// <summary>
		/// finalised marks the time entry as closed; updateEndTime controls whether the end time is
		/// set to now and whether a new entry may be created.
		/// </summary>
		private void UpdateTimes(PickerData obj, bool finalised, bool updateEndTime = true)
		{
			dispatcher.Execute<ClockOnStatusRequest, ClockOnStatusResponse>(new ClockOnStatusRequest { Picker = obj, Time = DateTime.Now.Date }, (req, res, ex) =>
			{
				if (ex != null || res == null)
				{
					return;
				}
				// Only the last entry returned for today is considered; an earlier open entry is
				// left unchanged.
				TimeData time = res.Time.LastOrDefault();
				// An open entry is updated in place. For example, UpdateTime sets EndTime to now
				// and keeps the entry open, while FinishWork also closes it.
				if (time != null && !time.Finalised)
				{
					time.Picker = obj;
					time.WorkType = obj.WorkType;
					if(updateEndTime)
					{
						time.EndTime = DateTime.Now;
					}
					time.Finalised = finalised;
					dispatcher.Execute<SaveTimeRequest, SaveTimeResponse>(new SaveTimeRequest(time, true), (rq, rs, e) => { });
					return;
				}
				// With no open entry and updateEndTime false, as in FinishWork(picker, false),
				// nothing is saved.
				if (updateEndTime)
				{
					time = new TimeData();
					time.Picker = obj;
					time.PickerGuid = obj.Guid;
					time.WorkType = obj.WorkType;
					time.WorkTypeGuid = obj.WorkTypeGuid;
					time.Date = DateTime.Now.Date;
					// A finishing entry with no open entry starts ten minutes before now, so its
					// span is not zero length. An UpdateTime entry starts and ends at the current
					// moment.
					time.StartTime = finalised ? DateTime.Now.AddMinutes(-10) : DateTime.Now;
					time.EndTime = DateTime.Now;
					time.Finalised = finalised;

					dispatcher.Execute<SaveTimeRequest, SaveTimeResponse>(new SaveTimeRequest(time, true), (rq, rs, e) => { });
				}
			});
		}

		private void LoadProducts()
		{
			if (!IsViewAssigned)
			{
				return;
			}

			dispatcher.Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest { ActiveOnly = true }, (req, res, ex) =>
			{
				if (!IsViewAssigned || ex != null)
				{
					return;
				}
				// Only products that are both picked and active are offered, even though the
				// request already asks for active ones.
				View.ShowProducts(res.Products.Where(p => p.IsPicked && p.Active).ToList());
			});
		}

		private void LoadHouses()
		{
			if (!IsViewAssigned)
			{
				return;
			}

			dispatcher.Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest { ActiveOnly = true }, (req, res, ex) =>
			{
				if (!IsViewAssigned || ex != null)
				{
					return;
				}
				View.ShowHouses(res.Houses);
			});
		}

		private void LoadPickerData(PickerData picker)
		{
			// Records are requested for the selected picker for today's date only.
			dispatcher.Execute<GetPickingRecordsRequest, GetPickingRecordsResponse>(new GetPickingRecordsRequest { Date = DateTime.Now.Date, PickerGuid = picker.Guid }, (req, res, ex) =>
			{
				if (!IsViewAssigned || ex != null)
				{
					return;
				}
				View.ShowRecords(res.Records);
			});
		}
	}
}
