/*
 * Bundle returned when loading one work type: the work type itself, its bonuses, its breaks and
 * the full list of work types. The parameterless constructor leaves every property null. The other
 * constructor rejects a null work type, bonus list or break list, and the properties cannot be set
 * from outside afterwards.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class LoadWorkTypeResponse : Response
    {
        public LoadWorkTypeResponse()
        {
        }

        public LoadWorkTypeResponse(WorkTypeData workType, List<IWorkTypeBonus> bonus, List<WorkTypeBreakData> breaks, List<WorkTypeData> workTypes)
		{
		    if (workType == null)
		    {
		        throw new ArgumentNullException("workType");
		    }
            
            if (bonus == null)
		    {
		        throw new ArgumentNullException("bonus");
		    }
            
            if (breaks == null)
		    {
		        throw new ArgumentNullException("breaks");
		    }

		    WorkType = workType;
			Bonus = bonus;
			Break = breaks;
			WorkTypes = workTypes;
		}

		public WorkTypeData WorkType
		{
			get;
			private set;
		}

		public List<IWorkTypeBonus> Bonus
		{
			get;
			private set;
		}

		public List<WorkTypeBreakData> Break
		{
			get;
			private set;
		}

		/// <summary>
		/// Can be null, because it is the only argument the constructor does not check.
		/// </summary>
		public List<WorkTypeData> WorkTypes
		{
			get;
			private set;
		}
	}
}
