/*
 * Response holding a pay period's records, its display dates and the pickers used to fill them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{


    public class LoadPayPeriodResponse : Response
    {
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public List<PayRecordData> Records { get; set; }
        public List<PickerData> Pickers { get; set; }

        public LoadPayPeriodResponse(List<PayRecordData> wages, string fromDate, string toDate)
        {
            Records = wages;
            FromDate = fromDate;
            ToDate = toDate;
        }

        /// <summary>
        /// Leaves every property null; callers must set them.
        /// </summary>
        public LoadPayPeriodResponse()
        {
            
        }
    }
}
