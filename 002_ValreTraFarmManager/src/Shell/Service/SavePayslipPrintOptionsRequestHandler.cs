/*
 * Saves payslip print options by issuing one UpdateSettingRequest per option, each keyed
 * Payslips.<option>, with the option's value converted by ToString. The eleven updates run one
 * after another in the order written, and then an empty response is returned. A FontSize of 12,
 * for example, would be stored under Payslips.FontSize as the text 12.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Shell.Service
{
    public class SavePayslipPrintOptionsRequestHandler : RequestHandler<SavePayslipPrintOptionsRequest, SavePayslipPrintOptionsResponse>
    {
        public override SavePayslipPrintOptionsResponse Handle(SavePayslipPrintOptionsRequest request)
        {
            // Each value is stored as its ToString text, so anything that reads these settings
            // must parse that same text form back.
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.FontSize", request.Options.FontSize.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.KeepOnePerPage", request.Options.KeepOnePerPage.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowPercent", request.Options.ShowPercent.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowTime", request.Options.ShowTime.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowTotals", request.Options.ShowTotals.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowUnits", request.Options.ShowUnits.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowWeight", request.Options.ShowWeight.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowVariance", request.Options.ShowVariance.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowHourlyPayRate", request.Options.ShowHourlyPayRate.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowCalculatedPay", request.Options.ShowCalculatedPay.ToString()));
            this.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("Payslips.ShowHourlyPickRate", request.Options.ShowHourlyPickRate.ToString()));
            // The response carries no data; callers learn that the save finished only because the
            // call returned.
            return new SavePayslipPrintOptionsResponse();
        }
    }
}
