/*
 * Carries the result of generating pay records back to the caller: the pay records, the reporting
 * range as preformatted strings and an optional picker list. The parameterised constructor rejects
 * a null list, and the parameterless one starts with an empty list. Records has a private setter
 * that only the constructors assign, so it is never null after construction.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;

using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GeneratePayRecordsResponse : Response
    {
 

        public String  FromDate { get; set; }
        public String ToDate { get; set; }

        public List<PayRecordData> Records { get; private set; }

        public List<PickerData> Pickers { get; set; }

        public GeneratePayRecordsResponse(List<PayRecordData> wages, string fromDate, string toDate)
        {
            if (wages == null)
            {
                throw new ArgumentNullException("wages");
            }

            Records = wages;
            FromDate = fromDate;
            ToDate = toDate;
        }

        public GeneratePayRecordsResponse()
        {
            Records = new List<PayRecordData>();
        }
    }
}
