/*
 * Builds PayslipPrintOptions from stored settings, with one nested GetSettingRequest per option.
 * Each value is parsed, and a missing or unparsable value falls back to the default written beside
 * it. Every property is assigned, so the result is fully populated.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Shell.Service;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPayslipPrintOptionsRequestHandler : DatabaseRequestHandler<GetPayslipPrintOptionsRequest, GetPayslipPrintOptionsResponse>
    {
        public GetPayslipPrintOptionsRequestHandler(IDatabase db) : base(db)
        {
            ReadOnly = true;
        }

        public override GetPayslipPrintOptionsResponse Handle(GetPayslipPrintOptionsRequest request)
        {
            PayslipPrintOptions cpo = new PayslipPrintOptions();

            String fontSizeSetting = Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("Payslips.FontSize")).Value;
            int fontSize;
            // Example: a setting of "12" gives 12, while an empty value or "large" gives 14.
            cpo.FontSize = int.TryParse(fontSizeSetting, out fontSize) ? fontSize : 14;
            cpo.KeepOnePerPage = GetBooleanSetting("Payslips.KeepOnePerPage", true);

            cpo.ShowPercent = GetBooleanSetting("Payslips.ShowPercent", false);
            cpo.ShowTime = GetBooleanSetting("Payslips.ShowTime", true);
            cpo.ShowTotals = GetBooleanSetting("Payslips.ShowTotals", true);
            cpo.ShowUnits = GetBooleanSetting("Payslips.ShowUnits", false);
            cpo.ShowWeight = GetBooleanSetting("Payslips.ShowWeight", true);
            cpo.ShowVariance = GetBooleanSetting("Payslips.ShowVariance", true);

            cpo.ShowHourlyPayRate = GetBooleanSetting("Payslips.ShowHourlyPayRate", true);
            cpo.ShowCalculatedPay = GetBooleanSetting("Payslips.ShowCalculatedPay", true);
            cpo.ShowHourlyPickRate = GetBooleanSetting("Payslips.ShowHourlyPickRate", true);

            return new GetPayslipPrintOptionsResponse() { Options = cpo };

        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case, with surrounding whitespace;
        /// anything else, including null, gives defaultValue.
        /// </summary>
        private bool GetBooleanSetting(String setting, bool defaultValue)
        {
            bool value;

            return bool.TryParse(Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest(setting)).Value, out value) ? value : defaultValue;
        }


    }
}
