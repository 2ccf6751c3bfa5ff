/*
 * Keeps the current farm record in memory and copies its settings into FarmConfiguration. Load
 * resolves the GetFarmRequest handler directly and applies the result. The constructor subscribes
 * Load to the entity observer for FarmData, so a reported farm change reloads it. Update sends an
 * UpdateFarmRequest through the dispatcher without waiting for or inspecting the outcome.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;

namespace ValreTra.FarmManager.Shell.Service
{
	public class FarmService : IFarmService
	{
		readonly IRequestDispatcher dispatcher;
		FarmData farm;

		public bool IsLoaded
		{
			get
			{
				return farm != null;
			}
		}

		public FarmData Farm
		{
			get
			{
				return farm;
			}
		}

		public FarmService(IRequestDispatcher dispatcher, IEntityObserver observer)
		{
			this.dispatcher = dispatcher;
			observer.Subscribe(typeof(FarmData), Load);
		}

		public void Load()
		{
			// Defaults are written first so they stay in force when no farm is found and Load
			// returns early.
			FarmConfiguration.Name = Locale.Current.GetText("FARMMANAGER");
			FarmConfiguration.Currency = "EUR";
			FarmConfiguration.WeightUnit = WeightUnit.Kg;

			var handler = ServiceLocator.Current.GetInstance<IRequestHandlerResolver>().Resolve(typeof(GetFarmRequest));
			GetFarmResponse getFarmResponse = handler.Handle(new GetFarmRequest(), true) as GetFarmResponse;
			// A null response or a missing farm leaves farm null, so IsLoaded becomes false.
			farm = getFarmResponse?.Farm;
			if (farm == null)
				return;
			if (!string.IsNullOrWhiteSpace(farm.Name))
				FarmConfiguration.Name = farm.Name;
			FarmConfiguration.Currency = farm.Currency;
			// Maps short legacy codes by exact, case-sensitive match. For example, "STG" becomes
			// "GBP", while any other code, such as "USD", is passed through unchanged.
			if (farm.Currency == "E")
				FarmConfiguration.Currency = "EUR";
			else if (farm.Currency == "S" || farm.Currency == "STG")
				FarmConfiguration.Currency = "GBP";
			FarmConfiguration.WeightUnit = farm.Unit;
			FarmConfiguration.IsSelmefen = string.Equals("selmefen", farm.ProducerOrganisation, StringComparison.OrdinalIgnoreCase);
		}

		public void Update(FarmData farm)
		{
			var request = new UpdateFarmRequest
			{
				Farm = farm
			};
			// The empty callback discards both the response and any exception. This call does not
			// change the in-memory farm field.
			dispatcher.Execute<UpdateFarmRequest, UpdateFarmResponse>(request, (req, res, ex) => { });
		}
	}
}
