/*
 * Loads one pay record by Guid and returns it with its detail lines, employee, work type and every
 * product, including inactive ones. Employee fields are copied onto the record the same way
 * LoadPayPeriodRequestHandler copies them.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using System.Collections.Generic;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayRecordRequestHandler : DatabaseRequestHandler<LoadPayRecordRequest, LoadPayRecordResponse>
    {
        public LoadPayRecordRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override LoadPayRecordResponse Handle(LoadPayRecordRequest request)
        {
            var record = Database.Get<PayRecordData>(request.Guid);
            // Passes Details.Add as the per-row callback, so each detail row whose PPD_PPR_GUID
            // equals the record's Guid is appended.
            Database.Query<PayRecordDetailData>("SELECT * FROM PayRecordDetail WHERE PPD_PPR_GUID=?", record.Details.Add, request.Guid);
            var picker = Database.Get<PickerData>(record.PickerGuid);
            // The work type comes from the picker's current WorkTypeGuid, not from the record. It
            // stays null when the picker has none.
            var workType = picker.WorkTypeGuid.HasValue
                               ? Execute<LoadWorkTypeRequest, LoadWorkTypeResponse>(new LoadWorkTypeRequest(picker.WorkTypeGuid.Value)).WorkType
                               : null;

            var allProductsResponse = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest() { ActiveOnly = false });
            var products = allProductsResponse.Products;
            record.WorkType = workType;
            record.Employee = picker;
            record.Sticker = picker.Sticker;
            record.Forename = picker.Forename;
            record.Surname = picker.Surname;
            record.Reference = picker.Reference;
            record.EmailAddress = picker.Email;
            // EmailPayslip is true only for "Y", in any case; the sent and printed flags start
            // false.
            record.EmailPayslip = String.Equals("Y", picker.EmailPayslip, StringComparison.OrdinalIgnoreCase);
            record.Emailed = false;
            record.Printed = false;
            record.EmailPin = picker.EmailPin;
            return new LoadPayRecordResponse(record, picker, workType, products);
        }
    }

    /// <summary>
    /// Response holding the loaded record, its picker and work type, and all products.
    /// </summary>
    public class LoadPayRecordResponse : Response
    {
        public LoadPayRecordResponse(PayRecordData record, PickerData picker, WorkTypeData workType, List<ProductData> products)
        {
            Record = record;
            Picker = picker;
            WorkType = workType;
            Products = products;
        }

        public PayRecordData Record { get; private set; }
        public PickerData Picker { get; private set; }
        public WorkTypeData WorkType { get; private set; }
        public List<ProductData> Products { get; private set; }
    }
}
