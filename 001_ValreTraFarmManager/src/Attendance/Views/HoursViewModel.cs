namespace ValreTra.FarmManager.Attendance.Views
{
    using ValreTra.FarmManager.UI;
    using System;

    /// <summary>
    /// Hours screen: a from and a to date, handed to Load when View is used.
    /// </summary>
    public class HoursViewModel : ViewModelBase, IHoursView
    {
        private DateTime fromDate;
        private DateTime toDate;

        public override string Title => "Hours";

        public override void Show()
        {
            base.Show();

            // The last seven days, today included, as on the timesheet screen.
            this.FromDate = DateTime.Now.Date.AddDays(-6);
            this.ToDate = DateTime.Now.Date;

            this.shell.ResetContentPanel(true);
            this.shell.ShowInContentPanel(this, true);
        }

        public DateTime FromDate
        {
            get
            {
                return this.fromDate;
            }
            set
            {
                if (value.Equals(this.fromDate))
                {
                    return;
                }

                this.fromDate = value;
                this.NotifyOfPropertyChange(() => this.FromDate);
            }
        }

        public DateTime ToDate
        {
            get
            {
                return this.toDate;
            }
            set
            {
                if (value.Equals(this.toDate))
                {
                    return;
                }

                this.toDate = value;
                this.NotifyOfPropertyChange(() => this.ToDate);
            }
        }

        public void View()
        {
            this.Load?.Invoke(this.FromDate.Date, this.ToDate.Date);
        }

        public Action<DateTime, DateTime> Load { get; set; }
    }
}
