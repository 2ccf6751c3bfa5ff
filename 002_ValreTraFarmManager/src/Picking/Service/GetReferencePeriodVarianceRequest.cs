/*
 * Computes an employee's pay variance across the whole reference period that a given pay period
 * belongs to. The query sums top-up, value, bonus and target over the employee's non-deleted pay
 * records in every pay period sharing that reference period. ReferenceTotal then turns these sums
 * into one variance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetReferencePeriodVarianceRequest : Request
    {
        public Guid Period { get; set; }
        public Guid Employee { get; set; }
        public decimal? Variance { get; set; }
    }

    public class GetReferencePeriodVarianceRequestHandler : DatabaseRequestHandler<GetReferencePeriodVarianceRequest, GetReferencePeriodVarianceResponse>
    {

        /// <summary>
        /// A record counts as not deleted when PPR_DELETED is NULL or equals the false value bound
        /// as the second parameter. The subquery looks up the reference period of the pay period
        /// bound third.
        /// </summary>
        private const string referenceBalanace = @" SELECT SUM(a.PPR_TOPUP) as Topup, SUM(a.PPR_VALUE) Value, 
                SUM(a.PPR_BONUS_VALUE) Bonus, SUM(PPR_TARGET) Target
                FROM PayRecord a  
	              inner join PayPeriod b on a.ppr_ppd_guid = b.ppd_guid 
                WHERE a.PPR_PKR_GUID = ? and (PPR_DELETED IS NULL OR PPR_DELETED=?) 
	              AND b.PPD_REFERENCE_PERIOD = (SELECT c.PPD_REFERENCE_PERIOD FROM PayPeriod c where c.PPD_GUID=?) ";

        public GetReferencePeriodVarianceRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetReferencePeriodVarianceResponse Handle(GetReferencePeriodVarianceRequest request)
        {
            var variance = request.Variance.GetValueOrDefault();
            // Without GROUP BY, the aggregate yields one row even when nothing matches, with NULL
            // sums that GetVariance counts as zero. request.Variance is kept only if no row comes
            // back.
            var refb = Database.Query<ReferenceTotal>(referenceBalanace, request.Employee, false, request.Period).FirstOrDefault();
            if (refb != null)
            {
                variance = refb.GetVariance();
            }
            return new GetReferencePeriodVarianceResponse { Variance = variance };
        }

        public class ReferenceTotal
        {
            public decimal? Topup { get; set; }

            public decimal? Target { get; set; }

            public decimal? Bonus { get; set; }

            public decimal? Value { get; set; }

            /// <summary>
            /// Topup + Bonus + Value - Target, with nulls counted as zero. For example, 5 + 10 +
            /// 100 - 120 = -5.
            /// </summary>
            public decimal GetVariance()
            {
                return (Topup.GetValueOrDefault() + Bonus.GetValueOrDefault() + Value.GetValueOrDefault() - Target.GetValueOrDefault());
            }
        }
    }
    public class GetReferencePeriodVarianceResponse : Response
    {
        public decimal Variance { get; set; }
    }
}
