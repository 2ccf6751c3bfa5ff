/*
 * Edits one pay record given a picker, products and a work type; Save hands back the record with
 * its detail lines, and Delete hands back the record alone.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Picking.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPayRecordView : UI.IView
    {
        Action<PayRecordData, List<PayRecordDetailData>> Save { get; set; }
        Action<PayRecordData> Delete { get; set; }

        void Display(PayRecordData record, PickerData picker, List<ProductData> products,WorkTypeData workType);
    }
}
