/*
 * Carries the PayslipPrintOptions built by GetPayslipPrintOptionsRequestHandler.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPayslipPrintOptionsResponse : Response
    {
        public PayslipPrintOptions Options { get; set; }

    }
}
