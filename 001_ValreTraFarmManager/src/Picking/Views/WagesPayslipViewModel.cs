/*
 * Drives a screen that either previews payslips for printing or emails each selected employee a
 * PDF payslip. ShowForPrint or ShowForEmail loads the records into PayRecords, stores the period,
 * options and dates that BuildDoc later passes to PayslipPrinter, and shows the view in the
 * shell's content panel. ShowForEmail also reads saved sender details from the local store and,
 * for an own-server setup, creates the SmtpClient. Print builds one document from the selected
 * rows, while Email builds and sends one PDF per selected row through EmailAsync and appends each
 * row's buffered log lines to a dated log file. Close disposes the SMTP client.
 */
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Holds the state of one payslip screen; each Show method clears and refills the rows and
    /// overwrites the stored fields, so an instance can be shown again for a new run.
    /// </summary>
    internal class WagesPayslipViewModel : ViewModelBase
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly ILocalStore store;
        /// <summary>
        /// Created once and only cleared and refilled by SetRecords, so any binding to this
        /// collection stays attached to the same instance.
        /// </summary>
        private readonly ObservableCollection<PayRecordView> payrecords = new ObservableCollection<PayRecordView>();
        private string emailSubject;
        private string emailBody;
        private bool isEmail;
        private bool isPrint;
        /// <summary>
        /// fromDate, toDate, options and period are set together by SetFields and read only by
        /// BuildDoc, so Print and Email rely on a Show method having run first.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        private PayslipPrintOptions options;
        private PayPeriodData period;
        private string emailFrom;
        private string emailPassword;
        /// <summary>
        /// Created only by ShowForEmail when the setting selects the own server, and cleared again
        /// by Close; CanEmail and the credential step in Email check it for null.
        /// </summary>
        private SmtpClient client;
        private bool isEmailOwnServer;
        /// <summary>
        /// True while a send run is in progress; Email sets it and only the end of the WhenAll
        /// continuation clears it, so a second Email call during a run returns at once.
        /// </summary>
        private bool emailing;
        /// <summary>
        /// Email configuration passed to ShowForEmail; EmailAsync reads its EmailOwnServer flag to
        /// choose SMTP or the email service, so it must be set before Email runs.
        /// </summary>
        private Setting setting;
        private readonly IEmailService emailService;

        public WagesPayslipViewModel(IRequestDispatcher dispatcher, ILocalStore store, IEmailService emailService)
        {
            this.dispatcher = dispatcher;
            this.store = store;
            this.emailService = emailService;
        }

        public override string Title
        {
            get
            {
                return !IsEmail ? "Print Payslips" : "Email Payslips";
            }
        }

        public ObservableCollection<PayRecordView> PayRecords
        {
            get { return payrecords; }
            // The setter ignores its value, so the collection instance never changes and only its
            // contents are edited.
            set { }
        }

        public string EmailSubject
        {
            get { return emailSubject; }
            set
            {
                if (value == emailSubject)
                {
                    return;
                }

                emailSubject = value;
                NotifyOfPropertyChange(() => EmailSubject);
            }
        }

        public string EmailBody
        {
            get { return emailBody; }
            set
            {
                if (value == emailBody)
                {
                    return;
                }

                emailBody = value;
                NotifyOfPropertyChange(() => EmailBody);
            }
        }

        public bool IsEmail
        {
            get { return isEmail; }
            set
            {
                if (value == isEmail)
                {
                    return;
                }

                isEmail = value;
                NotifyOfPropertyChange(() => IsEmail);
            }
        }
        
        public bool IsEmailOwnServer
        {
            get { return isEmailOwnServer; }
            set
            {
                if (value == isEmailOwnServer)
                {
                    return;
                }

                isEmailOwnServer = value;
                NotifyOfPropertyChange(() => IsEmailOwnServer);
            }
        }

        public bool IsPrint
        {
            get { return isPrint; }
            set
            {
                if (value == isPrint)
                {
                    return;
                }

                isPrint = value;
                NotifyOfPropertyChange(() => IsPrint);
            }
        }

        public string EmailFrom
        {
            get { return emailFrom; }
            set
            {
                if (value == emailFrom)
                {
                    return;
                }

                emailFrom = value;
                NotifyOfPropertyChange(() => EmailFrom);
                // CanEmail is computed from this value, so anything bound to CanEmail is told to
                // read it again.
                NotifyOfPropertyChange(() => CanEmail);
            }
        }

        public string EmailPassword
        {
            get { return emailPassword; }
            set
            {
                if (value == emailPassword)
                {
                    return;
                }

                emailPassword = value;
                NotifyOfPropertyChange(() => EmailPassword);
                NotifyOfPropertyChange(() => CanEmail);
            }
        }

        public void SelectAll()
        {
            foreach (var rec in PayRecords)
            {
                rec.Selected = true;
            }
        }

        public void SelectNone()
        {
            foreach (var rec in PayRecords)
            {
                rec.Selected = false;
            }
        }

        /// <summary>
        /// Selects exactly the rows whose record is flagged for emailed payslips and clears all
        /// others, replacing any manual choice.
        /// </summary>
        public void SelectEmail()
        {
            foreach (var rec in PayRecords)
            {
                rec.Selected = rec.Record.EmailPayslip;
            }
        }

        public void SelectNonEmail()
        {
            foreach (var rec in PayRecords)
            {
                rec.Selected = !rec.Record.EmailPayslip;
            }
        }

        /// <summary>
        /// Loads every given record, emailed or not, and switches to print mode; unlike
        /// ShowForEmail it leaves setting and client as they were.
        /// </summary>
        public void ShowForPrint(List<PayRecordData> records, PayPeriodData period, PayslipPrintOptions options, DateTime fromDate, DateTime toDate)
        {
            SetRecords(records);
            IsPrint = true;
            IsEmail = false;
            SetFields(period, options, fromDate, toDate);
            shell.ShowInContentPanel(this, true);
        }

        private void SetFields(PayPeriodData period, PayslipPrintOptions options, DateTime fromDate, DateTime toDate)
        {
            this.fromDate = fromDate;
            this.toDate = toDate;
            this.options = options;
            this.period = period;
        }

        /// <summary>
        /// Only records with EmailPayslip set become rows. The subject and body get defaults first,
        /// and these are then replaced by anything saved under the "Email" key, which Email writes
        /// back after a run with no errors.
        /// </summary>
        public void ShowForEmail(List<PayRecordData> records, PayPeriodData period, PayslipPrintOptions options, DateTime fromDate, DateTime toDate, Setting setting)
        {
            SetRecords(records.Where(r => r.EmailPayslip));
            SetFields(period, options, fromDate, toDate);
            this.setting = setting;
            IsPrint = false;
            IsEmail = true;
            isEmailOwnServer = setting.EmailOwnServer;

            if (setting.EmailOwnServer)
            {
                // No client is created for the shared server; in that case EmailAsync sends
                // through emailService instead.
                client = new SmtpClient(setting.EmailServer, setting.EmailPort);
                client.Host = setting.EmailServer;
                client.Port = setting.EmailPort;
                client.EnableSsl = setting.EmailSsl;
            }

            EmailSubject = FarmConfiguration.Name + " payslip";
            EmailBody = "The attached file is your payslip in pdf format.";

            // Stored values are read after the defaults, so a saved sender, password, subject and
            // body take precedence; if the store cannot be opened the defaults stay and EmailFrom
            // and EmailPassword keep their earlier values.
            if (store.OpenRead("Email"))
            {
                EmailFrom = store.GetValue("Address");
                EmailPassword = store.GetValue("Password");
                EmailSubject = this.store.GetValue("Subject");
                EmailBody = this.store.GetValue("Body");
                store.Close();
            }

            shell.ShowInContentPanel(this, true);
        }

        private void SetRecords(IEnumerable<PayRecordData> records)
        {
            payrecords.Clear();

            foreach (var rec in records)
            {
                // Records already marked Emailed start unselected, so by default a run targets
                // only people not yet sent one; for example, of three records where one has
                // Emailed true, two start selected.
                payrecords.Add(new PayRecordView { Record = rec, Selected = !rec.Emailed });
            }
        }

        /// <summary>
        /// Previews one combined document built from the selected rows only; with nothing selected,
        /// PayslipPrinter receives an empty list.
        /// </summary>
        public void Print()
        {
            var selected = GetSelected();
            var recs = selected.Select(s => s.Record).ToList();
            var document = BuildDoc(recs);
            var wnd = new PrintPreview();
            wnd.Show(document, PageOrientation.Portrait, false);
        }

        /// <summary>
        /// Produces an A4-sized FlowDocument from the stored period, options and dates; used both
        /// for the combined print preview and for each single-record PDF in EmailAsync.
        /// </summary>
        private FlowDocument BuildDoc(List<PayRecordData> records)
        {
            var document = PayslipPrinter.Build(records, fromDate, toDate, period, options);
            document.Background = new SolidColorBrush(Colors.White);
            var ps = new PrinterSettings();

            foreach (PaperSize ss in ps.PaperSizes)
            {
                if (ss.Kind == PaperKind.A4)
                {
                    // PaperSize dimensions are in hundredths of an inch and WPF units are 1/96
                    // inch, hence the factor 96 / 100; A4's 827 × 1169 becomes about 793.9 ×
                    // 1122.2. If the default printer lists no A4 size, the page size from
                    // PayslipPrinter is kept.
                    document.PageWidth = ss.Width * 96.0 / 100.0;
                    document.PageHeight = ss.Height * 96.0 / 100.0;
                }
            }

            document.ColumnGap = 0;
            // With a zero gap, the column width equals the page width minus the left and right
            // padding, so content flows in a single full-width column instead of being split.
            document.ColumnWidth = document.PageWidth - document.ColumnGap - document.PagePadding.Left - document.PagePadding.Right;
            return document;
        }

        private List<PayRecordView> GetSelected()
        {
            return PayRecords.Where(r => r.Selected).ToList();
        }

        /// <summary>
        /// True in one of two cases: an own-server setup with a created client, a non-blank sender
        /// address and a non-blank password, or a shared-server setup whose setting has a non-blank
        /// EmailSenderAddress. It is false while setting is still null, and the setter discards its
        /// value.
        /// </summary>
        public bool CanEmail
        {
            get { return (client != null && !string.IsNullOrWhiteSpace(EmailFrom) && setting !=null && setting.EmailOwnServer && !string.IsNullOrWhiteSpace(EmailPassword)) || (setting != null && setting.EmailSharedServer && !string.IsNullOrWhiteSpace(setting.EmailSenderAddress)); }
            set { }
        }

        /// <summary>
        /// Returns after scheduling the sends; closing the log, showing the result dialogs, saving
        /// the settings and clearing emailing all happen in the WhenAll continuation.
        /// </summary>
        public void Email()
        {
            if (emailing)
            {
                return;
            }

            emailing = true;
            MessageHud.Show("Sending Emails", false);
            var selected = GetSelected();
            var errored = false;

            if (client != null)
            {
                // Credentials are built at send time from the current on-screen values, so edits
                // made after ShowForEmail are used.
                client.Credentials = new System.Net.NetworkCredential(EmailFrom, EmailPassword);
            }

            string appFolder = ApplicationFolders.Get(AppFolder.Documents);
            var emailFolder = Path.Combine(appFolder, "EmailLogs");
            // One log file per day: a later run on the same day appends to the same file.
            var fileLog = Path.Combine(emailFolder, $"EmailPayslips_{DateTime.Now:yyyyMMdd}.txt");

            if (!Directory.Exists(emailFolder))
            {
                Directory.CreateDirectory(emailFolder);
            }

            // This appending writer is shared by every per-record continuation and is closed only
            // after all send tasks have finished.
            var writer = File.AppendText(fileLog);
            writer.WriteLine("Start Sending Payslips " + DateTime.Now.ToShortTimeString());
            var tasks = new List<Task>();

            foreach (var payRecordView in selected)
            {
                // Each record logs into its own in-memory writer, so its lines reach the shared
                // log as one block instead of mixing with other records' lines.
                var ms = new MemoryStream();
                var recordWriter = new StreamWriter(ms);
                recordWriter.WriteLine(string.Empty);
                recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Start Sending  " + payRecordView.Record.Forename + " " + payRecordView.Record.Surname + " to " + payRecordView.Record.EmailAddress);

                // EmailAsync runs synchronously up to its first await. The own-server path has
                // none, so each PDF is built and sent before the loop moves on, while
                // shared-server sends can overlap.
                tasks.Add(
                    EmailAsync(payRecordView.Record, recordWriter).ContinueWith(
                        a =>
                        {
                            if (a.Status == TaskStatus.RanToCompletion && a.Result)
                            {
                                // Clearing Selected on success means a repeated run sends only to
                                // the rows that failed.
                                payRecordView.Selected = false;
                                recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Finished Sending  " + payRecordView.Record.Forename + " " + payRecordView.Record.Surname + " to " + payRecordView.Record.EmailAddress);
                            }
                            else
                            {
                                errored = true;
                                recordWriter.WriteLine(DateTime.Now.ToShortTimeString() + " Failed Sending  " + payRecordView.Record.Forename + " " + payRecordView.Record.Surname);
                            }

                            recordWriter.WriteLine(string.Empty);
                            recordWriter.Flush();
                            // GetBuffer returns the whole underlying array, which can be longer
                            // than the data written, so only the first Length bytes are decoded;
                            // StreamWriter's default UTF-8 encoding matches the decode.
                            writer.Write(Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length));
                        }));
            }

            // Runs after every per-record continuation has finished, so all record blocks are in
            // the log before the summary lines.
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
                writer.WriteLine(string.Empty);
                writer.Flush();
                writer.Close();
                writer.Dispose();
                MessageHud.Dismiss();

                if (errored)
                {
                    // Explorer's /select argument opens the log's folder with the file
                    // highlighted.
                    if (MessageBox.Show("There was an error sending emails. Do you want to see the log?", "Error", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        string args = "/select, \"" + fileLog + "\"";
                        Process.Start("explorer.exe", args);
                    }
                }
                else
                {
                    try
                    {
                        if (MessageBox.Show("There were no issues sending the emails. Do you want to see the log?", "Finished", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            string args = "/select, \"" + fileLog + "\"";
                            Process.Start("explorer.exe", args);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Sender, password, subject and body are saved under "Email" only after a run
                    // with no errors, and ShowForEmail reads them back next time.
                    if (store.OpenWrite("Email", false))
                    {
                        store.SetValue("Address", EmailFrom);
                        store.SetValue("Password", EmailPassword);
                        store.SetValue("Subject", EmailSubject);
                        store.SetValue("Body", EmailBody);
                        store.Close();
                    }
                }

                // Cleared last, after any dialog has closed, so another run cannot start while a
                // result dialog is still open.
                emailing = false;
            });
        }

        /// <summary>
        /// Builds a one-record document, exports it to a PDF in an FM subfolder of the temp
        /// directory, and sends it through client or emailService depending on
        /// setting.EmailOwnServer. It returns true and marks the record Emailed only after a send
        /// without exception. A failed export returns false, any exception is logged to the given
        /// record buffer and also yields false, and the temporary PDF is deleted in every case.
        /// </summary>
        private async Task<bool> EmailAsync(PayRecordData record, StreamWriter writer)
        {
            writer.WriteLine(DateTime.Now.ToShortTimeString() + " Building doc");
            var document = BuildDoc(new List<PayRecordData> { record });
            // For example, Sticker 42 gives payslip_42.pdf; on the SMTP path the same name is used
            // for the attachment.
            var fileName = $"payslip_{record.Sticker}.pdf";
            var path =  string.Empty;

            try
            {
                var folder = Path.GetTempPath();
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                folder = Path.Combine(folder, "FM");

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                path = Path.Combine(folder, fileName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                writer.WriteLine(DateTime.Now.ToShortTimeString() + " Writing pdf " + path);

                
                // The record's EmailPin goes to the exporter together with the document; a false
                // result ends the send without an exception, so the log shows no exception text
                // for it.
                if (!Exporter.ExportToPdf(document, PageOrientation.Portrait, path, record.EmailPin))
                {
                    return false;
                }

                writer.WriteLine(DateTime.Now.ToShortTimeString() + " Build Email");

                // The stream stays open until after the send because the SMTP attachment reads
                // from it.
                using (FileStream fs = File.OpenRead(path))
                {
                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Add Attachment");

                    writer.WriteLine(DateTime.Now.ToShortTimeString() + " Sending Email to " + record.EmailAddress);

                    if (setting.EmailOwnServer)
                    {
                        var msg = new MailMessage(EmailFrom, record.EmailAddress, EmailSubject, EmailBody);
                        msg.Attachments.Add(new Attachment(fs, fileName, "application/pdf"));

                        writer.WriteLine(DateTime.Now.ToShortTimeString() + " Sending Email to " + record.EmailAddress);

                        client.Send(msg);
                    }
                    else
                    {
                        var emailResponse = await emailService.SendEmailAsync(new EmailRequest
                                                                              {
                                                                                  AttachmentFilePath = path,
                                                                                  To = record.EmailAddress,
                                                                                  Subject = EmailSubject,
                                                                                  Body = EmailBody,
                                                                              });

                        if (!emailResponse.Success)
                        {
                            // Turning a failed response into an exception sends it to the catch
                            // below, which logs the service's message and content and returns
                            // false.
                            throw new Exception($"Failed to email: {emailResponse.FailedResponseMessage} Content: {emailResponse.FailedResponseContent}");
                        }
                    }
                }

                // Reached only after a send without exception; the flag on the record makes
                // SetRecords leave it unselected the next time.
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
                    // path is still empty if the failure came before it was set, so nothing is
                    // deleted then; delete errors are swallowed so cleanup cannot change the
                    // result.
                    if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        public void Options()
        {
            var vm = new WagesPrintOptionsViewModel();
            // Opens the options editor with the current options. Its callback saves the chosen
            // options through the dispatcher, and that request's completion handler is empty.
            vm.Show(options, o => { dispatcher.Execute<SavePayslipPrintOptionsRequest, SavePayslipPrintOptionsResponse>(new SavePayslipPrintOptionsRequest(o), (req, res, ex) => { }); });
            shell.ShowInModal(vm, true);
        }

        /// <summary>
        /// The field is cleared before the client is disposed, so the own-server branch of CanEmail
        /// is false afterwards and Email no longer sets credentials on it.
        /// </summary>
        public override void Close()
        {
            base.Close();
            var temp = client;
            client = null;
            temp?.Dispose();
        }

        /// <summary>
        /// Grid row that wraps one PayRecordData with a selection flag. It raises PropertyChanged
        /// so that selection changes made in code, such as after a successful send, show in the
        /// view.
        /// </summary>
        public class PayRecordView : INotifyPropertyChanged
        {
            private bool selected;
            private PayRecordData record;

            public bool Selected
            {
                get { return selected; }
                set
                {
                    if (value == selected)
                    {
                        return;
                    }

                    selected = value;
                    OnPropertyChanged();
                }
            }

            public PayRecordData Record
            {
                get { return record; }
                set
                {
                    if (Equals(value, record))
                    {
                        return;
                    }

                    record = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Empty unless a record is present and flagged for emailed payslips, so rows that are
            /// not for emailing show no address.
            /// </summary>
            public string EmailAddress
            {
                get
                {
                    if (!(Record?.EmailPayslip ?? false))
                    {
                        return "";
                    }

                    return Record.EmailAddress;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
