/*
 * Creates a pay period together with its pay records and their details. Records are first built
 * through the generate-records request for the period's dates. The handler then refuses a period
 * whose start date already exists. Otherwise it assigns GUIDs and foreign keys parent first,
 * inserts and tracks each row, and returns the records along with the full picker list.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using System.Linq;
using System.Xml.Serialization;

namespace ValreTra.FarmManager.Picking.Service
{
		public class GeneratePayPeriodRequestHandler : PayRequestHandlerBase<GeneratePayPeriodRequest, GeneratePayPeriodResponse>
		{
				private readonly IUserService userService;

				public GeneratePayPeriodRequestHandler(IDatabase database, IChangeTracker changeTracker, IUserService userService) : base(database,changeTracker)
				{
						this.userService = userService;
				}

				public override GeneratePayPeriodResponse Handle(GeneratePayPeriodRequest request)
				{
						var payPeriod = request.PayPeriod;

						var records = Build(payPeriod);

						var existingPayPeriod = Database.Query<PayPeriodData>("SELECT  * FROM PayPeriod where ppd_start_date=?", payPeriod.StartDate.Date);

						// Any existing period with the same start date aborts with an exception
						// before anything is inserted.
						if (existingPayPeriod.Count > 0)
						{
								throw new Exception("Pay Period Already Exists");
						}

						payPeriod.Guid = Guid.NewGuid();
						payPeriod.FarmGuid = userService.User.FarmGuid;
						
						// VarianceTotal sums the record variances with null counted as zero; for
						// variances 5, null and -2 it is 3.
						payPeriod.VarianceTotal = records.Sum(
								r => r.Variance.GetValueOrDefault(0));

						Database.Insert(payPeriod);

						Track(payPeriod, ChangeType.Insert);

						// Each record gets its GUID before its details are inserted, because the
						// details copy it as their parent key.
						foreach (var record in records)
						{
								record.Guid = Guid.NewGuid();
								record.PayPeriodGuid = payPeriod.Guid;
								Database.Insert(record);

								Track(record, ChangeType.Insert);

								foreach (var d in record.Details)
								{
										d.Guid = Guid.NewGuid();
										d.PayRecordGuid = record.Guid;
										d.PayPeriodGuid = payPeriod.Guid;
										Database.Insert(d);

										Track(d, ChangeType.Insert);
								}
						}

						// ActiveOnly is false, so inactive pickers are returned too.
						var getPickersResponse = this.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = false });

						return new GeneratePayPeriodResponse(records, payPeriod.StartDate.ToShortDateString(), payPeriod.EndDate.ToShortDateString())
						{
								Pickers = getPickersResponse.Pickers,
						};
				}

				private List<PayRecordData> Build(PayPeriodData pp)
				{
					return this.Execute<GeneratePayRecordsRequest, GeneratePayRecordsResponse>(new GeneratePayRecordsRequest(pp.StartDate.Date, pp.EndDate.Date)).Records;
				}
		}
}
