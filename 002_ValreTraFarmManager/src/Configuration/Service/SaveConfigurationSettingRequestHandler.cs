/*
 * Saves the email configuration by splitting the Setting into seven named settings. Each one is
 * written in a fixed order through its own nested UpdateSettingRequest. Booleans are stored as "Y"
 * or "N" and the port as its string form, so code that reads these settings must convert them back
 * the same way.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveConfigurationSettingRequestHandler : RequestHandler<SaveConfigurationSettingRequest, SaveConfigurationSettingResponse>
    {
        public override SaveConfigurationSettingResponse Handle(SaveConfigurationSettingRequest request)
        {
            // A null Setting throws here, before any setting has been written.
            Execute(new UpdateSettingRequest("EmailServer", request.Setting.EmailServer));
            Execute(new UpdateSettingRequest("EmailPort", request.Setting.EmailPort.ToString()));
            Execute(new UpdateSettingRequest("EmailSsl", request.Setting.EmailSsl ? "Y" : "N"));
            Execute(new UpdateSettingRequest("Own", request.Setting.EmailOwnServer ? "Y" : "N"));
            Execute(new UpdateSettingRequest("EmailSenderAddress", request.Setting.EmailSenderAddress));
            Execute(new UpdateSettingRequest("EmailSharedServer", request.Setting.EmailSharedServer ? "Y" : "N"));
            Execute(new UpdateSettingRequest("EmailReplyTo", request.Setting.EmailReplyTo));
            
            return new SaveConfigurationSettingResponse();
        }
    }
}
