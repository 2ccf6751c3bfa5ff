/*
 * Parameterless request for the payslip print settings.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPayslipPrintOptionsRequest : Request
    {
    }
}
