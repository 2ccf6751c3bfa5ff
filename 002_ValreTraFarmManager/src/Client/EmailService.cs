/*
 * Sends an email by posting a multipart form to "send", using Basic auth built from the shared
 * IMobileServer credentials. SendEmailAsync builds the form and posts it with one HttpClient kept
 * for the service's life. Every outcome becomes an EmailResponse instead of an exception.
 * SendEmail is the blocking wrapper around it. EmailRequest carries the inputs and EmailResponse
 * the result.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Client
{
    public class EmailService : MobileService, IEmailService
    {
        private HttpClient client;
        private readonly IMobileServer server;

        private Uri BaseUrl { get; set; }

        protected override Uri GetBaseUrl()
        {
            return BaseUrl;
        }

        public EmailResponse SendEmail(EmailRequest request)
        {
            // Blocks on the async call, which runs on the thread pool so its continuations do not
            // need the caller's context.
            return Task.Run(() => SendEmailAsync(request)).GetAwaiter().GetResult();
        }

        public async Task<EmailResponse> SendEmailAsync(EmailRequest email)
        {
            try
            {
                var form = new MultipartFormDataContent();

                // Body, CC and BCC are optional. A null, empty or whitespace value leaves that
                // part out of the form.
                if (!string.IsNullOrWhiteSpace(email.Body))
                {
                    var body = new StringContent(email.Body);
                    form.Add(body, "Body");
                }

                if (!string.IsNullOrWhiteSpace(email.CC))
                {
                    var cc = new StringContent(email.CC);
                    form.Add(cc, "CC");
                }

                if (!string.IsNullOrWhiteSpace(email.BCC))
                {
                    var bcc = new StringContent(email.BCC);
                    form.Add(bcc, "BCC");
                }

                // Subject and To are always added. A null in either makes StringContent throw, and
                // the catch below turns that into a failed response.
                var subject = new StringContent(email.Subject);
                form.Add(subject, "Subject");

                var to = new StringContent(email.To);
                form.Add(to, "To");

                if (email.AttachmentFilePath != null)
                {
                    var stream = new StreamContent(File.OpenRead(email.AttachmentFilePath));
                    // The attachment part uses the file name without its folder, so a path ending
                    // in report.csv is sent as report.csv.
                    form.Add(stream, "Attachment", Path.GetFileName(email.AttachmentFilePath));
                }

                var client = GetClient();
                using (var request = CreateRequest(HttpMethod.Post, "send"))
                {
                    // The header value is Base64 of the UTF-8 text "user:password". For user a and
                    // password b, the text a:b becomes YTpi. Null credentials throw here and end
                    // in the catch.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(server.Credentials.UserName + ":" + server.Credentials.Password)));

                    request.Content = form;
                    using (var response = await client.SendAsync(request))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            return new EmailResponse
                            {
                                Success = true
                            };
                        }

                        // On a non-success status, the reason phrase and body text are returned. A
                        // null Content gives an empty string instead of throwing.
                        var failedResponse = new EmailResponse
                        {
                            Success = false,
                            FailedResponseMessage = response.ReasonPhrase,
                            FailedResponseContent = await (response.Content?.ReadAsStringAsync() ?? Task.FromResult<string>(string.Empty)) };

                        return failedResponse;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including file and network errors, becomes a failed response
                // carrying the message and the full exception text.
                return new EmailResponse()
                {
                    Success = false,
                    FailedResponseMessage = ex.Message,
                    FailedResponseContent = ex.ToString()
                };
            }
        }

        public EmailService(IMobileServer server)
            : base(server)
        {
            Timeout = TimeSpan.FromSeconds(30);
            ServiceUrl = "email";
            // The base URL is read once here and returned by the GetBaseUrl override, so a later
            // server name change does not reach this instance. ServerName must already be set when
            // the service is constructed.
            BaseUrl = new Uri(server.ServerName.Url);
            Timeout = TimeSpan.FromSeconds(60);
            client = new HttpClient();
            client.BaseAddress = BaseUrl;
            this.server = server;
        }

        private HttpClient GetClient()
        {
            return client;
        }
    }

    public class EmailResponse
    {
        public bool Success { get; set; }
        public string FailedResponseContent { get; set; }
        public string FailedResponseMessage { get; set; }
    }

    public class EmailRequest
    {
        public string AttachmentFilePath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
    }
}
