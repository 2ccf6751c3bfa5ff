/*
 * Request wrapping a PayslipPrintOptions object; the options are set once in the constructor and
 * are read-only from outside.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Shell.Service
{
    public class SavePayslipPrintOptionsRequest : Request
    {
        public PayslipPrintOptions Options { get; private set; }

        public SavePayslipPrintOptionsRequest(PayslipPrintOptions options)
        {
            this.Options = options;
        }
    }
}
