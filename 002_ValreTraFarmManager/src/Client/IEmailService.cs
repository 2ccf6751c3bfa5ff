/*
 * Sends an email request, either blocking or as a Task, yielding the response.
 */
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Client
{
    public interface IEmailService
    {
        EmailResponse SendEmail(EmailRequest request);
        Task<EmailResponse> SendEmailAsync(EmailRequest request);
    }
}
