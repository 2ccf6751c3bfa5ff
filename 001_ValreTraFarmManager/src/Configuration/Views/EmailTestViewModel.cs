/*
 * Drives a modal that sends a test email to check the configured settings and reports progress and
 * outcome through Message. When the settings say to use the farm's own server, it sends directly
 * over SMTP with the entered credentials. Otherwise it asks the email service to send, and sets
 * Message when that asynchronous send finishes. The view model opens itself as a modal as soon as
 * it is constructed.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    public class EmailTestViewModel : ModalViewModelBase
    {
        private readonly IEmailService emailService;
        private readonly Setting setting;
        /// <summary>
        /// These fields are static, so the username and password are shared by every instance and
        /// stay filled in the next time the test dialog opens.
        /// </summary>
        private static string username;
        private static string password;
        private string message;

        public EmailTestViewModel(Setting setting, IEmailService emailService)
        {
            this.emailService = emailService;
            this.setting = setting;
            // Constructing the object is enough to display it, so callers do not show it
            // themselves.
            shell.ShowInModal(this, true);
        }

        public Setting Setting => setting;

        public string Username
        {
            get => username;
            set
            {
                if (value == username)
                {
                    return;
                }
                username = value;
                NotifyOfPropertyChange(() => Username);
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (value == password)
                {
                    return;
                }
                password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }

        public string Message
        {
            get => message;
            set
            {
                if (value == message)
                {
                    return;
                }
                message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        public void DoTest()
        {
            this.Message = "Testing...";
            try
            {
                if (setting.EmailOwnServer)
                {
                    // The username is both sender and recipient, so the test mail goes back to the
                    // same account.
                    var mail = new MailMessage(Username, Username, "Cropchamp Test", "Test email settings from Cropchamp.");
                    var smtpClient = new SmtpClient(setting.EmailServer, setting.EmailPort);
                    smtpClient.Host = setting.EmailServer;
                    smtpClient.Port = setting.EmailPort;
                    smtpClient.EnableSsl = setting.EmailSsl;
                    //add authentication 
                    smtpClient.Credentials = new NetworkCredential(Username, Password);
                    // This send is synchronous, so any SMTP error is thrown here and reported by
                    // the catch below.
                    smtpClient.Send(mail);
                    this.Message = "Success!!";
                }
                else
                {
                    // The call returns at once. Errors from the send never reach the catch below;
                    // the continuation reads them from the finished task instead.
                    var task = this.emailService.SendEmailAsync(new EmailRequest
                    {
                        To = Username,
                        Subject = "Cropchamp Test",
                        Body = "Test email settings from Cropchamp."
                    }).ContinueWith(o =>
                    {
                        if (o.Status == TaskStatus.RanToCompletion)
                        {
                            if (o.Result?.Success ?? false)
                            {
                                this.Message = "Success!!";
                                return;
                            }
                        }
                        // A completed task without a successful result reports its
                        // FailedResponseMessage, and a faulted one reports its innermost
                        // exception's message. A cancelled task has no exception, so only the
                        // prefix is shown.
                        this.Message = "Send Failed: " + (o.Status == TaskStatus.RanToCompletion ? o.Result?.FailedResponseMessage : o.Exception?.GetBaseException().Message);
                    });
                }
            }
            catch (Exception ex)
            {
                this.Message = ex.Message;
            }
        }

        public void CloseTest()
        {
            shell.CloseModalView();
            this.Close();
        }
    }
}
