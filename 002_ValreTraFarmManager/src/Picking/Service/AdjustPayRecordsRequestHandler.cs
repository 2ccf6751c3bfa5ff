/*
 * Reloads each requested pay record by GUID through the load request, then rewrites the minutes of
 * those time entries that fall on a Saturday or Sunday.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using System.Xml.Serialization;
using ValreTra.FarmManager.Common.Service;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AdjustPayRecordsRequestHandler : DatabaseRequestHandler<AdjustPayRecordsRequest, AdjustPayRecordsResponse>
		{
				public AdjustPayRecordsRequestHandler(IDatabase database) : base(database) { }

				public override AdjustPayRecordsResponse Handle(AdjustPayRecordsRequest request)
				{
						var rand = new Random();

						// Only each record's Guid is used here; the full record comes from the
						// load response.
						foreach (var record in request.Records)
						{
								var recordResponse = this.Execute<LoadPayRecordRequest, LoadPayRecordResponse>(new LoadPayRecordRequest(record.Guid));

								var pr = recordResponse.Record;
								var workTypeDetails = pr.Time;
								var hourlyRate = pr.Target.GetValueOrDefault() / recordResponse.WorkType.HourRate;

								foreach (var time in workTypeDetails)
								{
										if (time.Date.DayOfWeek == DayOfWeek.Saturday)
										{
												// Saturday entries always end with zero minutes.
												time.Minutes = 0;
										}
										else if (time.Date.DayOfWeek == DayOfWeek.Sunday)
										{
												// A Sunday entry is zeroed when the record has no
												// statutory value, with a null value counting as
												// zero.
												if (pr.StatutoryValue.GetValueOrDefault() == 0)
												{
														time.Minutes = 0;
												}
												else
												{
														// Random.Next(14) returns 0 to 13, so the minutes
														// become a multiple of ten from 0 to 130; for
														// example, 7 gives 70.
														time.Minutes = rand.Next(14) * 10;
												}
										}
								}
						}

						return new AdjustPayRecordsResponse();
				}

		}
}
