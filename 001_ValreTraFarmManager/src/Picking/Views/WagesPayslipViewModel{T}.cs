/*
 * Generic form of the print and email screen for any record type implementing IEmailRecord, where
 * a supplied IDocumentBuilder produces the document. ShowForPrint or ShowForEmail fills PayRecords
 * and stores the builder and the options action; for email it also stores the setting, the store
 * key and the SMTP client that Print and Email then use. Email builds one PDF per selected record
 * in EmailAsync, sends it by SMTP or through the email service, and appends each record's buffered
 * log lines to a dated log. After an error-free run it saves the sender settings under the store
 * key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.UI;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// T provides the name, address, flags, pin, sticker and file type that the rows and EmailAsync
    /// read.
    /// </summary>
    internal class WagesPayslipViewModel<T> : ViewModelBase
        where T : Data.IEmailRecord
    {
        /// <summary>
        /// Row that wraps one record with a selection flag; property names are passed to
        /// OnPropertyChanged explicitly.
        /// </summary>
        public class PayRecordView : INotifyPropertyChanged
        {
            private bool selected;
            private T record;
            public bool Selected
            {
                get { return selected; }
                set
                {
                    if (value == selected) return;
                    selected = value;
                    OnPropertyChanged("Selected");
                }
            }

            public T Record
            {
                get { return record; }
                set
                {
                    if (Equals(value, record)) return;
                    record = value;
                    OnPropertyChanged("Record");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// A null record makes the comparison with true fail, so the result is an empty string
            /// unless Record exists and ShouldEmail is true.
            /// </summary>
            public string EmailAddress => Record?.ShouldEmail != true ? "" : Record.EmailAddress;
        }

        private readonly ILocalStore store;
        /// <summary>
        /// Set by either Show method and used by BuildDoc, so one of them must run before Print or
        /// Email.
        /// </summary>
        private IDocumentBuilder<T> documentBuilder;
        /// <summary>
        /// Local-store key for the saved sender settings; only ShowForEmail sets it (default
        /// "Email"), so different callers can keep separate saved values.
        /// </summary>
        private string storeKey;

        private readonly ObservableCollection<PayRecordView> payrecords = new ObservableCollection<PayRecordView>();
     
        /// <summary>
        /// Caller-supplied action run by Options; when it is null, Options does nothing.
        /// </summary>
        private Action showOptions;

        private string emailSubject;
        private string emailBody;

        private bool isEmail;
        private bool isPrint;
        private string emailFrom;
        private string emailPassword;
        /// <summary>
        /// Created by ShowForEmail only for own-server settings and disposed by Close.
        /// </summary>
        private SmtpClient client;
        private bool isEmailOwnServer;
        private bool emailing;

        private Setting setting;
        private readonly IEmailService emailService;

        public WagesPayslipViewModel(
            ILocalStore store,
            IEmailService emailService)
        {
            this.store = store;
            this.emailService = emailService;
        }

        public override string Title => IsEmail ? "Email" : "Print";

        public ObservableCollection<PayRecordView> PayRecords
        {
            get { return payrecords; }
            set { }
        }

        public string EmailSubject
        {
            get { return emailSubject; }
            set
            {
                if (value == emailSubject) return;
                emailSubject = value;
                NotifyOfPropertyChange(() => EmailSubject);
            }
        }
        public string EmailBody
        {
            get { return emailBody; }
            set
            {
                if (value == emailBody) return;
                emailBody = value;
                NotifyOfPropertyChange(() => EmailBody);
            }
        }
        public bool IsEmail
        {
            get { return isEmail; }
            set
            {
                if (value == isEmail) return;
                isEmail = value;
                NotifyOfPropertyChange(() => IsEmail);
            }
        }

        public bool IsEmailOwnServer
        {
            get { return isEmailOwnServer; }
            set
            {
                if (value == isEmailOwnServer) return;
                isEmailOwnServer = value;
                NotifyOfPropertyChange(() => IsEmailOwnServer);
            }
        }

        public bool IsPrint
        {
            get { return isPrint; }
            set
            {
                if (value == isPrint) return;
                isPrint = value;
                NotifyOfPropertyChange(() => IsPrint);
            }
        }

        public string EmailFrom
        {
            get { return emailFrom; }
            set
            {
                if (value == emailFrom) return;
                emailFrom = value;
                NotifyOfPropertyChange(() => EmailFrom);
                NotifyOfPropertyChange(() => CanEmail);
            }
        }

        public string EmailPassword
        {
            get { return emailPassword; }
            set
            {
                if (value == emailPassword) return;
                emailPassword = value;
                NotifyOfPropertyChange(() => EmailPassword);
                NotifyOfPropertyChange(() => CanEmail);
            }
        }

        public void SelectAll()
        {
            foreach (var record in PayRecords)
            {
                record.Selected = true;
            }
        }

        public void SelectNone()
        {
            foreach (var record in PayRecords)
            {
                record.Selected = false;
            }
        }

        /// <summary>
        /// Rows whose record has ShouldEmail become selected, and all others are cleared.
        /// </summary>
        public void SelectEmail()
        {
            foreach (var record in PayRecords)
            {
                record.Selected = record.Record.ShouldEmail;
            }
        }

        public void SelectNonEmail()
        {
            foreach (var record in PayRecords)
            {
                record.Selected = !record.Record.ShouldEmail;
            }
        }

        /// <summary>
        /// Loads all records regardless of ShouldEmail; setting, storeKey and client are left as
        /// they were, so Email depends on an earlier ShowForEmail.
        /// </summary>
        public void ShowForPrint(List<T> records, IDocumentBuilder<T> documentBuilder, Action showOption)
        {
            SetRecords(records);
            this.documentBuilder = documentBuilder;
            IsPrint = true;
            IsEmail = false;
            showOptions = showOption;
            shell.ShowInContentPanel(this);
        }

        /// <summary>
        /// fileType only shapes the default subject and body; for example, "payslip" gives the body
        /// "The attached file is your payslip in pdf format.". The attachment name comes from each
        /// record's own FileType.
        /// </summary>
        public void ShowForEmail(
            List<T> records,
            Setting setting,
            IDocumentBuilder<T> documentBuilder,
            Action showOptions,
            string fileType = "payslip",
            string settingStoreKey = "Email")
        {
            SetRecords(records.Where(r => r.ShouldEmail));
            this.documentBuilder = documentBuilder;
            this.setting = setting;
            this.showOptions = showOptions;
            storeKey = settingStoreKey;
            IsPrint = false;
            IsEmail = true;

            isEmailOwnServer = setting.EmailOwnServer;
            if (setting.EmailOwnServer)
            {
                client = new SmtpClient(setting.EmailServer, setting.EmailPort);
                client.Host = setting.EmailServer;
                client.Port = setting.EmailPort;
                client.EnableSsl = setting.EmailSsl;
            }

            EmailSubject = FarmConfiguration.Name + " " + fileType;
            EmailBody = "The attached file is your " + fileType + " in pdf format.";

            // If the key opens, the saved address, password, subject and body replace the defaults
            // set above.
            if (store.OpenRead(storeKey))
            {

                EmailFrom = store.GetValue("Address");
                EmailPassword = store.GetValue("Password");
                EmailSubject = store.GetValue("Subject");
                EmailBody = store.GetValue("Body");
                store.Close();
            }

            shell.ShowInContentPanel(this);
        }

        private void SetRecords(IEnumerable<T> records)
        {
            payrecords.Clear();
            foreach (var record in records)
            {
                // Already-emailed records start unselected, so a default run skips them.
                payrecords.Add(new PayRecordView
                {
                    Record = record,
                    Selected = !record.Emailed
                });
            }
        }

        public void Print()
        {
            var selected = GetSelected();
            var records = selected.Select(s => s.Record).ToList();
            var doc = BuildDoc(records);


            var preview = new PrintPreview();
            preview.Show(doc, PageOrientation.Portrait, false);
        }

        /// <summary>
        /// Asks the builder for a document, then forces a white background, the A4 size when the
        /// default printer lists it, and a single full-width column.
        /// </summary>
        private FlowDocument BuildDoc(List<T> records)
        {
            var doc = documentBuilder.BuildDocument(records);
            doc.Background = new SolidColorBrush(Colors.White);


            var printerSettings = new PrinterSettings();
            foreach (PaperSize paperSize in printerSettings.PaperSizes)
            {
                // We set 'Width' and 'Height' of our flow document using kind of paper we intend to print on
                if (paperSize.Kind == PaperKind.A4)
                {
                    // PaperSize is measured in hundredths of an inch and WPF in 1/96 inch, so A4's
                    // 827 by 1169 becomes about 793.9 by 1122.2.
                    doc.PageWidth = paperSize.Width * 96.0 / 100.0;
                    doc.PageHeight = paperSize.Height * 96.0 / 100.0;

                }
            }

            doc.ColumnGap = 0;
            // A zero gap and a width equal to the content width keep the text in one column.
            doc.ColumnWidth = doc.PageWidth - doc.ColumnGap - doc.PagePadding.Left - doc.PagePadding.Right;
            return doc;
        }


        private List<PayRecordView> GetSelected()
        {
            return PayRecords.Where(r => r.Selected).ToList();
        }

        /// <summary>
        /// True either for an own server with a client, a sender address and a password all
        /// present, or for a shared server with a non-blank sender address in the setting; false
        /// while setting is null.
        /// </summary>
        public bool CanEmail { 
            get { return (client != null && !string.IsNullOrWhiteSpace(EmailFrom) && setting != null && setting.EmailOwnServer && !string.IsNullOrWhiteSpace(EmailPassword)) || 
                    (setting != null && setting.EmailSharedServer && !string.IsNullOrWhiteSpace(setting.EmailSenderAddress)); }
            set { }
        }
        

        /// <summary>
        /// Returns once the per-record sends have started; the WhenAll continuation writes the
        /// summary, closes the log, shows the result and resets emailing.
        /// </summary>
        public void Email()
        {
            // Blocks a second run while one is in progress; only the end of the final continuation
            // clears the flag.
            if (emailing) { return; }
            emailing = true;
            MessageHud.Show("Sending Emails");

            var selected = GetSelected();
            var errored = false;

            if (client != null)
            {
                // Credentials are built from the on-screen values at send time.
                client.Credentials = new NetworkCredential(EmailFrom, EmailPassword);
            }

            var logDir = Path.Combine(ApplicationFolders.Get(AppFolder.Documents), "EmailLogs");
            // One file per day, so a later run on the same day appends to the same log.
            var fileLog = Path.Combine(logDir, "Email_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            var writer = File.AppendText(fileLog);
            writer.WriteLine("Start Sending Emails " + DateTime.Now.ToShortTimeString());


            var tasks = new List<Task>();
            foreach (var recordView in selected)
            {
                // A private buffer per record keeps its lines together when they are copied to the
                // shared log.
                var ms = new MemoryStream();
                var recordWriter = new StreamWriter(ms);
             
                recordWriter.WriteLine("");
                recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Start Sending  " + recordView.Record.Forename + " " + recordView.Record.Surname + " to " + recordView.Record.EmailAddress);
                // The writer given to EmailAsync is the record's buffer, not the log file.
                tasks.Add(EmailAsync(recordView.Record, recordWriter).ContinueWith(a =>
                {
                    // A faulted EmailAsync is treated as a failure; a completed true result is the
                    // only success path.
                    if (a.Status == TaskStatus.RanToCompletion && a.Result)
                    {
                        // Successful rows are deselected, so running again targets only the
                        // failures.
                        recordView.Selected = false;
                        recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Finished Sending  " + recordView.Record.Forename + " " + recordView.Record.Surname + " to " + recordView.Record.EmailAddress);
                    }
                    else
                    {
                        errored = true;
                        recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Failed Sending  " + recordView.Record.Forename + " " + recordView.Record.Surname);
                    }

                    recordWriter.WriteLine("");
                    recordWriter.Flush();
                    // ToArray copies exactly the bytes written, which are decoded as UTF-8
                    // (StreamWriter's default encoding) and appended to the log in one call.
                    writer.Write(Encoding.UTF8.GetString(ms.ToArray()));
                }));
            }

            // Starts only after every record's continuation, so all record blocks come before the
            // summary.
            Task.WhenAll(tasks).ContinueWith(c =>
            {

                if (errored)
                {
                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Finished sending with errors. ************************************");
                }
                else
                {
                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Finished sending. ************************************");
                }
                writer.WriteLine("************************************");
                writer.WriteLine("************************************");
                writer.WriteLine("************************************");
                writer.WriteLine("");
                writer.Flush();
                writer.Close();
                writer.Dispose();
                MessageHud.Dismiss();

                if (errored)
                {
                    if (MessageBox.Show("There was an error sending emails. Do you want to see the log?", "Error", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        var strCmdText = "/select, \"" + fileLog + "\"";
                        System.Diagnostics.Process.Start("explorer.exe", strCmdText);
                    }
                }
                else
                {
                    try
                    {
                        if (MessageBox.Show("There were no issues sending the emails. Do you want to see the log?", "Finished", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            var strCmdText = "/select, \"" + fileLog + "\"";
                            System.Diagnostics.Process.Start("explorer.exe", strCmdText);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }

                    // Settings are saved under the key chosen in ShowForEmail, and only when no
                    // record failed.
                    if (store.OpenWrite(storeKey))
                    {
                        store.SetValue("Address", EmailFrom);
                        store.SetValue("Password", EmailPassword);
                        store.SetValue("Subject", EmailSubject);
                        store.SetValue("Body", EmailBody);
                        store.Close();
                    }
                }

                emailing = false;
            });
        }

        /// <summary>
        /// The own-server path has no await, so this method runs to completion on the calling
        /// thread before Email moves on, while the shared-server path can yield while the service
        /// sends. Success marks the record Emailed; any failure is logged to the record buffer and
        /// returns false, and the temporary PDF is deleted either way.
        /// </summary>
        private async Task<bool> EmailAsync(T record, StreamWriter writer)
        {
            writer.WriteLine(DateTime.Now.ToShortTimeString() + " Building doc");

            var doc = BuildDoc(new List<T> {record});
            // For example, FileType "payslip" with Sticker 42 gives payslip_42.pdf, which is also
            // the SMTP attachment name.
            var file = record.FileType + "_" + record.Sticker + ".pdf";
            var path = string.Empty;
            try
            {
                var dir = Path.GetTempPath();
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                dir = Path.Combine(dir, "FM");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                path = Path.Combine(dir, file);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                writer.WriteLine(DateTime.Now.ToShortTimeString() + " Writing pdf " + path);

                // The record's EmailPin goes to the exporter with the document; a false result
                // stops here without any exception text in the log.
                if (!Exporter.ExportToPdf(doc, PageOrientation.Portrait, path, record.EmailPin))
                {
                    return false;
                }

                writer.WriteLine(DateTime.Now.ToShortTimeString() + " Build Email");
                // Kept open across the SMTP send because the attachment reads from this stream.
                using (FileStream fs = File.OpenRead(path))
                {
                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Add Attachment");
                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Sending Email to " + record.EmailAddress);

                    if (setting.EmailOwnServer)
                    {
                        var email = new MailMessage(EmailFrom, record.EmailAddress, EmailSubject, EmailBody);
                        email.Attachments.Add(new Attachment(fs, file, MediaTypeNames.Application.Pdf));

                        writer.WriteLine(DateTime.Now.ToShortTimeString() + " Sending Email to " + record.EmailAddress);
                        client.Send(email);
                    }
                    else
                    {
                        var result = await emailService.SendEmailAsync(new EmailRequest {
                            AttachmentFilePath = path,
                            To = record.EmailAddress,
                            Subject = EmailSubject,
                            Body = EmailBody
                        });

                        if (!result.Success)
                        {
                            // Thrown so that the catch below logs the service's failure message
                            // and content like any other error.
                            throw new Exception("Failed to email: " + result.FailedResponseMessage + " Content: " + result.FailedResponseContent);
                        }
                    }
                }

                // Set only after a send that completed without exception.
                record.Emailed = true;
                return true;
            }
            catch (Exception ex)
            {
                writer.WriteLine(DateTime.Now.ToShortTimeString() + " Exception " + ex.Message);
                writer.WriteLine("Exception String " + ex);
                return false;
            }
            finally
            {
                try
                {
                    // An empty path means the failure came before a file path existed; delete
                    // errors are ignored so cleanup never changes the return value.
                    if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch{ }
            }
        }

        public void Options()
        {
            showOptions?.Invoke();
        }

        /// <summary>
        /// Clears the field before disposing, so the view no longer holds the client and the
        /// own-server branch of CanEmail turns false.
        /// </summary>
        public override void Close()
        {
            base.Close();
            var currentClient = client;
            client = null;
            currentClient?.Dispose();
        }
    }
}
