using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Startup {

	/// <summary>
	/// Runs one-off database fixes when the stored internal version is behind. UpgradeOperations
	/// holds the fixes, and each one catches its own errors. UpgradeStep keeps a static map from
	/// version to action, which must be filled through AddOperation before Perform. On a forward
	/// step it runs every action above the stored version, then saves ThisVersion.
	/// </summary>
	public class UpgradeOperations {
	
		public void FixDesptchReferences() {
			// Any failure here is ignored without being logged.
			try {
				// Only rows with no stn_reference are filled, so running it again changes nothing.
				ServiceLocator.Current.GetInstance<IDatabase>().Execute("UPDATE StockTransaction set stn_reference = stn_ref where stn_reference is null" );
			} catch {
			}
		}
		
		public void ReindexDb() {
			try {
				ServiceLocator.Current.GetInstance<IDatabase>().Execute("REINDEX");
			} catch(Exception e) {
				LogManager.Log<UpgradeOperations>( new Exception("ReindexDb", e) );
			}
		}
		
		public void ResetSubscription() {
			try {
				ServiceLocator.Current.GetInstance<IDatabase>().Execute("DELETE FROM SyncSubscription");
			} catch(Exception e) {
				LogManager.Log<UpgradeOperations>( new Exception("ResetSubscription", e) );
			}
		}
	}
	
	public class UpgradeStep : ProcedureStepBase {
	
		public const int ThisVersion = 3;
		
		static readonly Dictionary<int, Action> upgradeOperations = new Dictionary<int, Action>();

		public static void ClearOperations() {
			upgradeOperations.Clear();
		}
		
		public static void AddOperation(int version, Action action) {
			// A second action for the same version replaces the first.
			upgradeOperations[version] = action;
		}
	
		public override void Perform(IProcedure procedure, StepDirection stepDirection) {
			// Going backward neither runs operations nor calls Next.
			if( stepDirection == StepDirection.Backward )
				return;
				
			var settings = ServiceLocator.Current.GetInstance<ILocalSettings>();
			
			var lastVersion = settings.AsInt("internalVersion");
			if( lastVersion < ThisVersion ) {
			
				// Keys above ThisVersion run too. Example: stored 1 runs the actions for 2 and 3.
				// ToList takes a snapshot first, so an action may change the map.
				foreach( var kvp in upgradeOperations.Where( kvp => kvp.Key > lastVersion ).ToList() ) {
					kvp.Value();
				}
			}
			// Saved even when nothing ran, which lowers a higher stored version to 3. The save is
			// skipped if an action throws.
			settings.SaveInt("internalVersion", ThisVersion);
			

			procedure.Next();
		}
		
	}
}
