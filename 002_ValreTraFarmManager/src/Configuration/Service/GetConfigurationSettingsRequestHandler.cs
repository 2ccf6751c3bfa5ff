/*
 * Builds the email configuration by fetching each email setting one at a time through the shell
 * setting service and converting the raw strings. The port is parsed as an integer, the SSL and
 * shared-server flags are true only for "Y", and the server, sender and reply-to values are copied
 * as they are.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetConfigurationSettingsRequestHandler : RequestHandler<GetConfigurationSettingsRequest, GetConfigurationSettingsResponse>
    {
        public override GetConfigurationSettingsResponse Handle(GetConfigurationSettingsRequest request)
        {
            int emailPort;

            // If the stored port is not a valid integer, TryParse leaves emailPort at 0 instead of
            // throwing.
            int.TryParse(Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailPort")).Value, out emailPort);

            // Any value other than "Y" or "y", including null, gives false.
            bool emailSsl = string.Equals(Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailSsl")).Value, "Y", StringComparison.OrdinalIgnoreCase);

            bool sharedServer = string.Equals(Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailSharedServer")).Value, "Y", StringComparison.OrdinalIgnoreCase);

            var s = new global::FarmManager.Standard.Configuration.Entities.Setting
            {
                EmailServer = Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailServer")).Value, 
                EmailPort = emailPort, 
                EmailSsl = emailSsl,
                EmailSharedServer = sharedServer,
                EmailSenderAddress = Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailSenderAddress")).Value, 
                EmailReplyTo = Execute<Shell.Service.GetSettingRequest, Shell.Service.GetSettingResponse>(new Shell.Service.GetSettingRequest("EmailReplyTo")).Value
            };

            return new GetConfigurationSettingsResponse { Setting = s };
        }
    }
}
