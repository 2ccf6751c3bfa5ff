/*
 * Builds one pay record per picker for a date range, as a read-only report. Handle loads pickers,
 * products, work types with their bonuses, and one set of aggregated picking rows, then calls
 * BuildRecord for each picker. BuildRecord runs a fixed sequence: GetBonusDates picks the bonus
 * dates and fills a list of applied bonuses, Translate turns picking rows into product lines and
 * sets the totals, PopulateTime and AddTimeDetails add time-based pay, and AddAppliedBonuses and
 * ApplyBonus add bonus lines. Translate assigns Value, BonusValue, StatutoryValue and TotalValue
 * outright, while every later step adds to them, so Translate must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    /// <summary>
    /// Answers a GeneratePayRecordsRequest with one PayRecordData per kept picker, ordered by
    /// Sticker, plus the full picker list.
    /// </summary>
    public class GeneratePayRecordsRequestHandler : DatabaseRequestHandler<GeneratePayRecordsRequest, GeneratePayRecordsResponse>
    {
        /// <summary>
        /// Returns one row per date, picker, product and audited price and weight, summing only
        /// positive quantities between the two inclusive date parameters. The ORDER BY keeps rows
        /// with the same product and prices next to each other, and Translate depends on that to
        /// merge consecutive rows into one detail line.
        /// </summary>
        private const string query = " SELECT PTL_DATE as [Date],  PTL_PKR_GUID as PickerGuid,  PTD_PRD_GUID as ProductGuid,   SUM(PickingTotalDetail.PTD_QUANTITY) as Quantity ,   PRA_PICKING_VALUE as PickingValue,   PRA_PICKING_BONUS_VALUE AS 'PickingBonusValue',   PRA_WEIGHT AS 'Weight'  FROM PickingTotalDetail    INNER JOIN PickingTotal on PTL_GUID = PTD_PTL_GUID  INNER JOIN Product ON Product.PRD_GUID = PickingTotalDetail.PTD_PRD_GUID   INNER JOIN ProductAudit ON ProductAudit.PRA_GUID = PickingTotalDetail.PTD_PRA_GUID   LEFT JOIN PickingBonus ON PickingBonus.PBO_PKR_GUID = PickingTotal.PTL_PKR_GUID AND PickingBonus.PBO_DATE = PickingTotal.PTL_DATE   WHERE  (PTL_DATE BETWEEN ? AND ? ) AND (PickingTotalDetail.PTD_QUANTITY > 0 )   GROUP BY PTL_PKR_GUID, PTD_PRD_GUID, Product.PRD_ORDER ,PRA_PICKING_VALUE, PRA_PICKING_BONUS_VALUE, PRA_WEIGHT, PTL_DATE   ORDER BY PTL_PKR_GUID, Product.PRD_ORDER, PTD_PRD_GUID, PRA_PICKING_VALUE, PRA_PICKING_BONUS_VALUE, PRA_WEIGHT";

        /// <summary>
        /// One row of the query above; its property names match the column aliases.
        /// </summary>
        public class PayslipData
        {
            public DateTime Date { get; set; }

            public Guid PickerGuid { get; set; }

            public Guid ProductGuid { get; set; }

            public int Quantity { get; set; }

            public decimal PickingValue { get; set; }

            public decimal PickingBonusValue { get; set; }

            public decimal Weight { get; set; }
        }

        public GeneratePayRecordsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GeneratePayRecordsResponse Handle(GeneratePayRecordsRequest request)
        {
            // Inactive pickers are loaded as well, because they may still have pay in the range;
            // the filter in the loop below decides whether they are kept.
            List<PickerData> pickerDatas = Execute(new GetPickersRequest() { ActiveOnly = false }).Pickers;
            pickerDatas = pickerDatas.OrderBy(p => p.Sticker).ToList();
            List<ProductData> productDatas = Execute(new GetProductsRequest() { ActiveOnly = false }).Products;
            // Translate indexes this dictionary by every picked ProductGuid, so it must hold
            // inactive products too. ToDictionary throws if two products share a Guid.
            var productsLookup = productDatas.ToDictionary(p => p.Guid);
            // The query runs once for all pickers, and each picker's rows are filtered from this
            // list in memory.
            List<PayslipData> payslipDatas = Database.Query<PayslipData>(query,
                request.FromDate.Date, request.ToDate.Date);

            List<WorkTypeData> workTypes = Execute(new GetWorkTypesRequest()).WorkTypes;
            // Bonuses are fetched once per work type and shared by every picker of that type.
            // BuildRecord indexes this dictionary by the picker's work type, which is always one
            // of these keys.
            Dictionary<Guid, List<IWorkTypeBonus>> workTypeBonuses = new Dictionary<Guid, List<IWorkTypeBonus>>();
            foreach (var wkt in workTypes)
            {
                var workPayBonus = Execute(new GetWorkTypeBonusesRequest(wkt.Guid)).Bonuses;
                workTypeBonuses[wkt.Guid] = workPayBonus;
            }

            var payslips = new List<PayRecordData>();
            // Every calendar day of the range, used for time rows, weekday bonus dates and hourly
            // bonus sums.
            var eachDate = GetEachDate(request);
            foreach (var picker in pickerDatas)
            {
                // Local copy of the loop variable, captured by the Where lambda.
                var picker1 = picker;
                var payslip = BuildRecord(request, workTypes, workTypeBonuses, picker, payslipDatas.Where(d => d.PickerGuid == picker1.Guid).ToList(), productsLookup, eachDate);
                // Because && binds tighter than ||, an inactive picker is dropped when ActualPay
                // is not above zero, or when the record has no detail lines and no minutes. Active
                // pickers are always kept. For example, an inactive picker with pay 0 is dropped
                // even if minutes were logged.
                if (!picker.Active
                    && (!(payslip.ActualPay.GetValueOrDefault(0) > 0)
                        || (payslip.Details.Count <= 0)
                        && (payslip.TotalMinutes.GetValueOrDefault(0) <= 0)))
                {
                    continue;
                }
                payslips.Add(payslip);
            }
            payslips = payslips.OrderBy(p => p.Sticker).ToList();

            // The range dates are passed as short date strings in the current culture.
            var response = new GeneratePayRecordsResponse(payslips, request.FromDate.ToShortDateString(),
                request.ToDate.ToShortDateString())
            {
                Pickers = pickerDatas.ToList()
            };

            return response;
        }

        /// <summary>
        /// The do-while adds FromDate before it checks the condition, so the list always has at
        /// least one day, even when ToDate is earlier. A range from the 1st to the 3rd gives three
        /// dates.
        /// </summary>
        private static List<DateTime> GetEachDate(GeneratePayRecordsRequest request)
        {
            var eachDate = new List<DateTime>();
            var currentDate = request.FromDate.Date;
            do
            {
                eachDate.Add(currentDate);
                currentDate = currentDate.AddDays(1);
            } while (currentDate <= request.ToDate.Date);

            return eachDate;
        }

        /// <summary>
        /// Builds one picker's record. Each helper reads totals written by the one before it, so
        /// the order of calls matters. The final figures it sets are Variance, the per-hour rates
        /// and ActualPay.
        /// </summary>
        private PayRecordData BuildRecord(GeneratePayRecordsRequest request,
            List<WorkTypeData> workTypes,
            Dictionary<Guid, List<IWorkTypeBonus>> workTypeBonuses,
            PickerData pickerData, List<PayslipData> payslipDatas,
            Dictionary<Guid, ProductData> productsLookup, IEnumerable<DateTime> eachDate)
        {
            var payslip = new PayRecordData();
            payslip.PickerGuid = pickerData.Guid;
            payslip.WorkTypeGuid = pickerData.WorkTypeGuid;
            payslip.Sticker = pickerData.Sticker;
            payslip.Forename = pickerData.Forename;
            payslip.Surname = pickerData.Surname;
            payslip.Reference = pickerData.Reference;
            payslip.EmailAddress = pickerData.Email;
            // True only for "Y" in any case; null or any other text gives false.
            payslip.EmailPayslip = string.Equals("Y", pickerData.EmailPayslip, StringComparison.OrdinalIgnoreCase);
            payslip.Emailed = false;
            payslip.Printed = false;
            payslip.EmailPin = pickerData.EmailPin;

            WorkTypeData workType = null;
            // A null or empty work type Guid, or one not in the list, leaves workType null. A null
            // workType means no work-type bonuses are used.
            if (pickerData.WorkTypeGuid != null && pickerData.WorkTypeGuid.Value != Guid.Empty)
            {
                workType = workTypes.FirstOrDefault(wkt => wkt.Guid == pickerData.WorkTypeGuid.Value);
            }
            payslip.WorkType = workType;

            // GetBonusDates fills this list, and Translate and AddAppliedBonuses then read it. An
            // entry can appear more than once, and each copy is paid separately.
            var appliedBonuses = new List<IWorkTypeBonus>();

            // Days worked counts distinct dates from both picking rows and time records. Picking
            // on Monday and Tuesday plus time on Tuesday and Wednesday gives 3.
            var datesWorked = payslipDatas.Select(d => d.Date)
                .ToList();
            List<TimeData> timeDatas =
                Execute(new GetTimeRequest(pickerData.Guid, request.FromDate.Date,
                    request.ToDate.Date)).Time;
            datesWorked.AddRange(timeDatas.Select(t => t.Date));
            datesWorked = datesWorked.Distinct()
                .ToList();
            payslip.DaysWorked = datesWorked.Count;
            // Passes an empty bonus list when there is no work type, so only quality bonus dates
            // can apply.
            var bonusDays = GetBonusDates(payslip.PickerGuid, workType == null ? new List<IWorkTypeBonus>() : workTypeBonuses[workType.Guid], request.FromDate.Date, request.ToDate.Date, eachDate, appliedBonuses, datesWorked);
            // Translate sets the payslip value totals rather than adding to them, so it has to run
            // before any step that adds time pay or bonuses.
            payslip.Details.AddRange(Translate(productsLookup, payslipDatas, payslip, bonusDays, appliedBonuses));
            PopulateTime(payslip, workType, eachDate, timeDatas);
            AddTimeDetails(workType, payslip, timeDatas, workTypes);

            // Captured after product and time pay are in but before any bonus lines. ApplyBonus
            // uses this figure as the base for a Percentage bonus.
            decimal totalBeforeBonuses = payslip.Value.GetValueOrDefault(0);
            AddAppliedBonuses(payslip, appliedBonuses, totalBeforeBonuses);
            if (workType != null)
            {
                ApplyBonus(payslip, workType, workTypeBonuses[workType.Guid], totalBeforeBonuses);
            }

            // TopUp is read but not set in this class. Statutory amounts are left out of this
            // figure but are included in TotalValue.
            decimal totalAdded = payslip.Value.GetValueOrDefault(0) + payslip.BonusValue.GetValueOrDefault(0) +
                                 payslip.TopUp.GetValueOrDefault(0);
            // Variance is worked out only when a positive Target exists. With a target of 80 and
            // totalAdded of 100, Variance is 20; with no target it is 0.
            payslip.Variance = payslip.Target.GetValueOrDefault(0) > 0 ? totalAdded - payslip.Target.GetValueOrDefault(0) : 0;

            const int minutesPerHour = 60;

            // Hours are rounded to two places before the divisions below. For example, 125 minutes
            // becomes 2.08 hours. Zero hours leaves the per-hour fields unset.
            decimal hoursWorked =
                Math.Round(Convert.ToDecimal((payslip.TotalMinutes.GetValueOrDefault(0))) / minutesPerHour, 2);
            if (hoursWorked > 0)
            {
                payslip.ValuePerHour = Math.Round(totalAdded / hoursWorked, 4);
                payslip.WeightPerHour = Math.Round(payslip.TotalWeight.GetValueOrDefault(0) / hoursWorked, 4);
                payslip.VariancePerHour = Math.Round(payslip.Variance.GetValueOrDefault(0) / hoursWorked, 4);
            }
            // ActualPay is TotalValue, which includes product value, time pay, bonuses and
            // statutory amounts.
            payslip.ActualPay = payslip.TotalValue;
            return payslip;
        }

        /// <summary>
        /// Adds one pay line per work type found on the picker's time records. The work type comes
        /// from each time record, not from the picker.
        /// </summary>
        private static void AddTimeDetails(WorkTypeData workType, PayRecordData payslip, IEnumerable<TimeData> payrollTimeData, List<WorkTypeData> workTypes)
        {
            var workTypesLookup = workTypes.ToDictionary(w => w.Guid);
            // Time records with no work type are grouped under Guid.Empty, and they add pay only
            // if a work type with that Guid exists.
            foreach (var working in payrollTimeData.ToLookup(l => l.WorkTypeGuid.GetValueOrDefault(Guid.Empty)))
            {
                WorkTypeData myWorkType;
                // A group is skipped when its work type is unknown or has type None.
                if (working.Any() && workTypesLookup.TryGetValue(working.Key, out myWorkType) && myWorkType.Type != WorkTypeType.None)
                {
                    int totalMinutes = working.Sum(t => t.Total);
                    int paidBreaks = 0;
                    // Break minutes are paid only when the work type marks breaks as paid.
                    if (myWorkType.IsPaidBreaks)
                    {
                        paidBreaks = working.Sum(t => t.Breaks);
                    }

                    if (totalMinutes > 0)
                    {
                        var hourDetail = new PayRecordDetailData();
                        if (myWorkType.Type == WorkTypeType.Hour)
                        {
                            var hours = Math.Round((((decimal)totalMinutes) / 60), 2);
                            var hoursPaidBreak = Math.Round((((decimal)paidBreaks) / 60), 2);
                            hourDetail.Description = string.Format("Hourly {0}hrs at {1}/hr", Math.Round(hours, 2), myWorkType.HourRate.ToCurrencyString());
                            if (paidBreaks > 0)
                            {
                                hourDetail.Description += string.Format(" + {0}hrs paid breaks", hoursPaidBreak);
                            }

                            // Worked and paid-break minutes are added before rounding. For
                            // example, 450 minutes plus 30 minutes of breaks gives 8.00 hours, or
                            // 80 at a rate of 10, while the description shows 7.5hrs + 0.5hrs.
                            var hoursToPay = Math.Round((((decimal)(totalMinutes + paidBreaks))/60), 2);
                            hourDetail.Value = myWorkType.HourRate * hoursToPay;
                        }
                        else
                        {
                            // A salaried group pays SalaryRate once, whatever the number of
                            // minutes, as long as the total is above zero.
                            hourDetail.Description = "Salary";
                            hourDetail.Value = myWorkType.SalaryRate;
                        }

                        payslip.Details.Add(hourDetail);
                        // Time pay goes into Value as well as TotalValue, so it counts toward
                        // totalBeforeBonuses and Variance.
                        payslip.TotalValue = payslip.TotalValue.GetValueOrDefault(0) + hourDetail.Value.GetValueOrDefault(0);
                        payslip.Value = payslip.Value.GetValueOrDefault(0) + hourDetail.Value.GetValueOrDefault(0);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one detail line for each entry in the applied list. Fixed and hourly bonuses are
        /// priced here. Every other type only gets a marker line, because Translate already priced
        /// it per picking row.
        /// </summary>
        private static void AddAppliedBonuses(PayRecordData payslip, IEnumerable<IWorkTypeBonus> appliedBonuses, decimal totalBeforeBonuses)
        {
            foreach (var appliedBonus in appliedBonuses)
            {
                var appliedDetail = new PayRecordDetailData();
                if (appliedBonus.Type == BonusPayType.FixedValue || appliedBonus.Type == BonusPayType.HourlyValue)
                {
                    appliedDetail.Description = appliedBonus.Description;
                    if (appliedBonus.Type == BonusPayType.FixedValue)
                    {
                        // Each copy of a fixed bonus in the list pays its Value once.
                        appliedDetail.BonusValue = appliedBonus.Value;
                    }
                    else
                    {
                        // An hourly bonus multiplies its rate by the hours on the matching days
                        // from payslip.Time. Saturdays of 240 and 300 minutes at 2 per hour give
                        // 2×4 + 2×5 = 18.
                        decimal totalTime = 0;
                        if (appliedBonus is WeekDayBonus)
                        {
                            var weekDayBonus = (WeekDayBonus)appliedBonus;
                            foreach (var time in payslip.Time)
                            {
                                if (time.Date.DayOfWeek == weekDayBonus.DayOfWeek)
                                {
                                    totalTime += (weekDayBonus.Value * time.Minutes.ToHours());
                                }
                            }
                        }
                        else if (appliedBonus is DateBonus)
                        {
                            var dateBonus = (DateBonus)appliedBonus;
                            foreach (var time in payslip.Time)
                            {
                                if (time.Date.Date == dateBonus.Date.Date)
                                {
                                    totalTime += (dateBonus.Value * time.Minutes.ToHours());
                                }
                            }
                        }
                        else if (appliedBonus is PickRateBonus)
                        {
                            var pickRate = (PickRateBonus)appliedBonus;
                            // A pick-rate bonus of hourly type counts the hours of every day.
                            foreach (var time in payslip.Time)
                            {
                                totalTime += (pickRate.Value * time.Minutes.ToHours());
                            }
                        }
                        appliedDetail.BonusValue = totalTime;
                    }
                    // A statutory bonus moves its amount from BonusValue to StatutoryValue, so it
                    // is kept out of totalAdded but still added to TotalValue.
                    if (appliedBonus.Statutory)
                    {
                        appliedDetail.StatutoryValue = appliedDetail.BonusValue;
                        appliedDetail.BonusValue = null;
                        payslip.StatutoryValue = payslip.StatutoryValue.GetValueOrDefault(0) + appliedDetail.StatutoryValue;
                        payslip.TotalValue = payslip.TotalValue.GetValueOrDefault(0) + appliedDetail.StatutoryValue;
                    }
                    else
                    {
                        payslip.BonusValue = payslip.BonusValue.GetValueOrDefault(0) + appliedDetail.BonusValue;
                        payslip.TotalValue = payslip.TotalValue.GetValueOrDefault(0) + appliedDetail.BonusValue;
                    }
                }
                else
                {
                    appliedDetail.Description = appliedBonus.Description + " (applied above)";
                }

                payslip.Details.Add(appliedDetail);
            }
        }

        /// <summary>
        /// Pays at most one pick-rate bonus. It tries them from the highest Value down, skips any
        /// that have neither weight test or a zero Value, and returns after the first one whose
        /// tests pass.
        /// </summary>
        private static void ApplyBonus(PayRecordData payslip, WorkTypeData workType,
            IEnumerable<IWorkTypeBonus> workTypeBonusDatas, decimal totalBeforeBonuses)
        {
            const int minutesPerHour = 60;

            if (workType == null || workTypeBonusDatas == null || !workTypeBonusDatas.Any())
            {
                return;
            }

            foreach (var workTypeBonus in workTypeBonusDatas.OfType<PickRateBonus>().OrderByDescending(w => w.Value))
            {
                if (!workTypeBonus.IsTotalWeight && !workTypeBonus.IsWeightPerHour)
                {
                    continue;
                }
                if (workTypeBonus.Value == 0)
                {
                    continue;
                }

                bool applyBonus = false;
                // When both flags are set, both thresholds must be met.
                if (workTypeBonus.IsWeightPerHour && workTypeBonus.IsTotalWeight)
                {
                    // Weight per hour is TotalWeight / TotalMinutes × 60. For example, 300 weight
                    // over 240 minutes is 75 per hour. The zero-minute check avoids dividing by
                    // zero, so a per-hour test never passes without minutes.
                    if (payslip.TotalMinutes.GetValueOrDefault(0) > 0)
                    {
                        if (payslip.TotalWeight.GetValueOrDefault(0) >= workTypeBonus.TotalWeight &&
                            (payslip.TotalWeight.GetValueOrDefault(0)/payslip.TotalMinutes.GetValueOrDefault(0)*minutesPerHour) >= workTypeBonus.WeightPerHour)
                        {
                            applyBonus = true;
                        }
                    }
                }
                else if (workTypeBonus.IsTotalWeight && !workTypeBonus.IsWeightPerHour)
                {
                    if (payslip.TotalWeight.GetValueOrDefault(0) >= workTypeBonus.TotalWeight)
                    {
                        applyBonus = true;
                    }
                }
                else if (!workTypeBonus.IsTotalWeight && workTypeBonus.IsWeightPerHour)
                {
                    if (payslip.TotalMinutes.GetValueOrDefault(0) > 0)
                    {
                        if ((payslip.TotalWeight.GetValueOrDefault(0) / payslip.TotalMinutes.GetValueOrDefault(0) * minutesPerHour) >= workTypeBonus.WeightPerHour)
                        {
                            applyBonus = true;
                        }
                    }
                }

                if (!applyBonus)
                {
                    continue;
                }

                var applied = new PayRecordDetailData();
                applied.Description = workTypeBonus.Description;
                switch (workTypeBonus.Type)
                {
                    case BonusPayType.FixedValue:
                        applied.BonusValue = workTypeBonus.Value;
                        break;
                    case BonusPayType.Percentage:
                        // Percentage is worked out on the pay before bonuses. For example, 5 on a
                        // base of 200 gives 10.
                        applied.BonusValue = (totalBeforeBonuses/100)*workTypeBonus.Value;
                        break;
                    case BonusPayType.WeightUnit:
                        // Weight-unit pay is the whole weight times the rate; for example, 300 ×
                        // 0.02 gives 6.
                        applied.BonusValue = payslip.TotalWeight.GetValueOrDefault(0)*workTypeBonus.Value;
                        break;
                }

                payslip.Details.Add(applied);
                if (workTypeBonus.Statutory)
                {
                    applied.StatutoryValue = applied.BonusValue;
                    applied.BonusValue = null;
                    applied.TotalValue = applied.StatutoryValue.GetValueOrDefault(0);

                    payslip.StatutoryValue = payslip.StatutoryValue.GetValueOrDefault(0) + applied.StatutoryValue;
                    payslip.TotalValue = payslip.TotalValue.GetValueOrDefault(0) + applied.StatutoryValue;
                }
                else
                {
                    applied.TotalValue = applied.BonusValue.GetValueOrDefault(0);
                    payslip.BonusValue = payslip.BonusValue.GetValueOrDefault(0) + applied.BonusValue;
                    payslip.TotalValue = payslip.TotalValue.GetValueOrDefault(0) + applied.BonusValue;
                }
                // Returning here is what stops a second pick-rate bonus from being paid.
                return;
            }
        }

        /// <summary>
        /// Returns the dates on which Translate prices a per-row bonus. It also adds to
        /// appliedBonuses the bonuses that AddAppliedBonuses later lists or pays.
        /// </summary>
        private List<DateTime> GetBonusDates(Guid guid, IEnumerable<IWorkTypeBonus> workTypeBonusDatas, DateTime fromDate, DateTime toDate, IEnumerable<DateTime> eachDate, List<IWorkTypeBonus> appliedBonuses, List<DateTime> workedDates)
        {
            // Quality bonus dates are the picker's PickingBonus rows in the range that have the
            // Bonus flag set.
            var bonusDates = Database.Query<PickingBonusData>("SELECT * FROM PickingBonus WHERE PBO_PKR_GUID=? AND PBO_DATE >= ? AND PBO_DATE <= ? ",
                guid, fromDate.Date, toDate.Date).Where(pickingBonusData => pickingBonusData.Bonus).Select(pickingBonusData => pickingBonusData.Date).ToList();
            if (bonusDates.Count > 0)
            {
                // This entry has type ProductBonusPrice, so AddAppliedBonuses gives it only a
                // marker line. Its minimum date never matches a real date in BonusLookup, so its
                // dates use Translate's default price-difference rule.
                appliedBonuses.Add(new DateBonus()
                {
                    Description = "Quality Bonus",
                    Type = BonusPayType.ProductBonusPrice,
                    Date = DateTime.MinValue
                });
            }
            foreach (var workTypeBonusData in workTypeBonusDatas)
            {
                if (workTypeBonusData is DateBonus)
                {
                    var dateBonus = (DateBonus)workTypeBonusData;
                    // A date bonus applies only inside the range and only when the picker worked
                    // on that exact date.
                    if (dateBonus.Date.Date >= fromDate.Date && dateBonus.Date.Date <= toDate.Date)
                    {
                        if (workedDates.Contains(dateBonus.Date.Date))
                        {
                            // A fixed-value bonus is paid as a whole in AddAppliedBonuses, so its
                            // date is not added for per-row pricing.
                            if (dateBonus.Type != BonusPayType.FixedValue)
                            {
                                bonusDates.Add(dateBonus.Date.Date);
                            }
                            appliedBonuses.Add(dateBonus);
                        }
                    }
                }
                else if (workTypeBonusData is WeekDayBonus)
                {
                    var weekDayBonus = (WeekDayBonus)workTypeBonusData;
                    var dow = workedDates.Select(wd => wd.DayOfWeek);
                    // Takes every date in the range with the bonus weekday, as long as the picker
                    // worked on any day of that weekday. For example, if the picker worked one
                    // Saturday in a two-week range, both Saturdays are returned.
                    var newBonusDates = eachDate.Where(e => e.DayOfWeek == weekDayBonus.DayOfWeek && dow.Contains(e.DayOfWeek));
                    if (newBonusDates.Count() > 0)
                    {
                        if (weekDayBonus.Type != BonusPayType.FixedValue)
                        {
                            bonusDates.AddRange(newBonusDates);
                        }
                        // The weekday bonus is added once per matching date, so a fixed-value
                        // weekday bonus is paid once per such date. An hourly one is added once,
                        // as it already sums the minutes of every matching date.
                        appliedBonuses.AddRange(weekDayBonus.Type == BonusPayType.HourlyValue
                            ? new List<IWorkTypeBonus> { weekDayBonus }
                            : newBonusDates.Select(dateTime => (IWorkTypeBonus)weekDayBonus));
                    }
                }
            }

            // Distinct removes dates found by more than one source, such as a quality date that
            // also matches a weekday bonus.
            return bonusDates.Distinct().ToList();
        }

        /// <summary>
        /// Walks the ordered picking rows and starts a new detail line when the product changes, or
        /// when the price, bonus price or weight differs from the previous row. It then sets the
        /// payslip value totals.
        /// </summary>
        private static IEnumerable<PayRecordDetailData> Translate(Dictionary<Guid, ProductData> products, IEnumerable<PayslipData> pickedData, PayRecordData payslip, List<DateTime> bonusDays, List<IWorkTypeBonus> dateBonuses)
        {
            var details = new List<PayRecordDetailData>();

            ProductData product;
            PayRecordDetailData pickingSheetDetailData = null;

            decimal totalWeight = 0;
            decimal value = 0;
            decimal bonusValue = 0;
            decimal statutoryValue = 0;

            PayslipData previousData = null;

            var bonusLookup = BonusLookup(dateBonuses, bonusDays);
                                            
            foreach (PayslipData data in pickedData)
            {
                // Throws if a picked product is missing from the lookup.
                product = products[data.ProductGuid];

                if (previousData == null)
                {
                    previousData = data;
                }

                if (pickingSheetDetailData == null || pickingSheetDetailData.ProductGuid != data.ProductGuid)
                {
                    pickingSheetDetailData = new PayRecordDetailData();
                    pickingSheetDetailData.Description = product.Name;
                    pickingSheetDetailData.ProductGuid = data.ProductGuid;
                    details.Add(pickingSheetDetailData);
                }
                else if (pickingSheetDetailData.ProductGuid == data.ProductGuid)
                {
                    // This split relies on the query ordering, so that rows with the same product
                    // and values arrive together. The extra W/V/BV text tells apart the lines for
                    // one product.
                    if (previousData.PickingValue != data.PickingValue ||
                        previousData.PickingBonusValue != data.PickingBonusValue ||
                        previousData.Weight != data.Weight)
                    {
                        pickingSheetDetailData = new PayRecordDetailData();
                        pickingSheetDetailData.ProductGuid = data.ProductGuid;
                        pickingSheetDetailData.Description = product.Name +
                                                             string.Format(" (W={0} V={1:C2} BV={2:C2})", data.Weight,
                                                                 data.PickingValue, data.PickingBonusValue);
                        details.Add(pickingSheetDetailData);
                    }
                }

                pickingSheetDetailData.Quantity = pickingSheetDetailData.Quantity.GetValueOrDefault(0) + data.Quantity;

                decimal rowValue = ((decimal)data.Quantity)*data.PickingValue;
                decimal rowWeight = ((decimal)data.Quantity)*data.Weight;
                pickingSheetDetailData.Value = pickingSheetDetailData.Value.GetValueOrDefault(0) + rowValue;
                pickingSheetDetailData.Weight = pickingSheetDetailData.Weight.GetValueOrDefault(0) + rowWeight;

                totalWeight += rowWeight;
                value += rowValue;

                // On a bonus date with no matching work-type bonus, the bonus is the difference
                // between bonus price and normal price. For example, 10 units at 1.00 with a bonus
                // price of 1.20 gives 2.00.
                if (bonusDays.Contains(data.Date))
                {
                    decimal dateBonus = (((decimal)data.Quantity) * data.PickingBonusValue) - rowValue;
                    bool statutory = false;
                    IWorkTypeBonus workTypeBonus;
                    // A matching work-type bonus replaces that rule. Fixed and hourly types give 0
                    // here, because AddAppliedBonuses pays them. Percentage takes a share of the
                    // row value, and WeightUnit is the row weight times the rate.
                    if (bonusLookup.TryGetValue(data.Date, out workTypeBonus))
                    {
                        statutory = workTypeBonus.Statutory;
                        if (workTypeBonus.Type == BonusPayType.FixedValue)
                        {
                            dateBonus = 0;
                        }
                        else if (workTypeBonus.Type == BonusPayType.Percentage)
                        {
                            dateBonus = (rowValue/100)*workTypeBonus.Value;
                        }
                        else if (workTypeBonus.Type == BonusPayType.WeightUnit)
                        {
                            dateBonus = (((decimal)data.Quantity)*data.Weight)*workTypeBonus.Value;
                        }
                        else if (workTypeBonus.Type == BonusPayType.HourlyValue)
                        {
                            dateBonus = 0;
                        }
                    }

                    // A bonus price below the normal price would make the difference negative, so
                    // it is set to zero instead.
                    if (dateBonus < 0)
                    {
                        dateBonus = 0;
                    }

                    if (statutory)
                    {
                        pickingSheetDetailData.StatutoryValue = pickingSheetDetailData.StatutoryValue.GetValueOrDefault(0) +
                                                         dateBonus;
                        statutoryValue += dateBonus;
                    }
                    else
                    {
                        pickingSheetDetailData.BonusValue = pickingSheetDetailData.BonusValue.GetValueOrDefault(0) +
                                                         dateBonus;
                        bonusValue += dateBonus;
                    }
                }

                previousData = data;
            }

            // A detail's total is its value plus bonus and statutory amounts.
            foreach (PayRecordDetailData detail in details)
            {
                detail.TotalValue = detail.BonusValue.GetValueOrDefault(0) + detail.Value.GetValueOrDefault(0) + detail.StatutoryValue.GetValueOrDefault(0);
                detail.TotalWeight = detail.Weight.GetValueOrDefault(0);
            }

            payslip.BonusValue = bonusValue;
            payslip.StatutoryValue = statutoryValue;
            payslip.Value = value;
            payslip.Weight = totalWeight;
            payslip.TotalWeight = totalWeight;
            // These assignments replace any earlier payslip totals; this is why Translate runs
            // before the time and bonus steps.
            payslip.TotalValue = bonusValue + value + statutoryValue;

            return details;
        }

        /// <summary>
        /// For each date, keeps the first bonus in list order that matches it. In appliedBonuses
        /// the quality bonus comes first, followed by work-type bonuses in their fetched order.
        /// </summary>
        private static Dictionary<DateTime, IWorkTypeBonus> BonusLookup(IEnumerable<IWorkTypeBonus> bonuses, IEnumerable<DateTime> dates)
        {
            var lookup = new Dictionary<DateTime, IWorkTypeBonus>();
            foreach (var dt in dates)
            {
                foreach (var bonus in bonuses)
                {
                    if (IsBonus(bonus, dt))
                    {
                        lookup[dt] = bonus;
                        break;
                    }
                }
            }

            return lookup;
        }

        /// <summary>
        /// A weekday bonus matches any date with that weekday. A date bonus needs full DateTime
        /// equality, including the time part. Every other bonus kind never matches.
        /// </summary>
        private static bool IsBonus(IWorkTypeBonus bonus, DateTime date)
        {
            if (bonus is WeekDayBonus)
            {
                WeekDayBonus weekDayBonus = (WeekDayBonus)bonus;
                return (date.DayOfWeek == weekDayBonus.DayOfWeek);
            }

            if (bonus is DateBonus)
            {
                DateBonus dateBonus = (DateBonus)bonus;
                if (dateBonus.Date == date)
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one time row per date in the range, with the minutes summed from that date's time
        /// records, or 0 when there are none. It then splits the total using the work type.
        /// </summary>
        private static void PopulateTime(PayRecordData payslip, WorkTypeData workType, IEnumerable<DateTime> eachDate, List<TimeData> timeData)
        {
            foreach (var dt in eachDate)
            {
                var time = new PayRecordTime();
                payslip.Time.Add(time);
                time.Date = dt.Date;
                var myTimeData = timeData.Where(t => t.Date == dt.Date).ToList();
                if (myTimeData.Count == 0)
                {
                    time.Minutes = 0;
                }
                else
                {
                    time.Minutes = myTimeData.Select(od => od.Total).Sum();
                }
            }

            payslip.TotalMinutes = payslip.Time.Sum(t => t.Minutes);
            // DoCalculations returns overtime minutes, normal minutes and the target, in that
            // order.
            var minuteDivision = workType.DoCalculations(payslip.TotalMinutes.GetValueOrDefault(0));
            payslip.OvertimeMinutes = minuteDivision.Item1;
            payslip.Minutes = minuteDivision.Item2;
            // TotalMinutes is recomputed from the split, so the per-hour figures and ApplyBonus
            // use the split total rather than the raw sum.
            payslip.TotalMinutes = payslip.OvertimeMinutes.GetValueOrDefault(0) + payslip.Minutes.GetValueOrDefault(0);

            payslip.Target = minuteDivision.Item3;
        }
    }
}
