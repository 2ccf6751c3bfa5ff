/*
 * Backs a modal form for entering a new picker. Bound properties collect name, sticker, team, work
 * type, contact, payslip, language and nationality details, and CanAdd gates submission. The
 * constructor builds the language and country choice lists and moves preselected entries to the
 * front. Add copies the form into a PickerData and sends an AddPickerRequest through the
 * IRequestDispatcher from the service locator. On success it closes the modal and passes the
 * picker to the callback given at construction, and Close drops that callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class AddPickerViewModel : ModalViewModelBase
    {
        /// <summary>
        /// Callback for the saved picker. Close sets it to null, which is why Add copies it to a
        /// local before calling Close.
        /// </summary>
        private Action<PickerData> pickerAdded;
        private string forename;
        private string sticker;
        private string surname;
        private string team;
        private List<string> teams;
        private readonly List<WorkTypeData> workTypes;
        private readonly List<Country> countries;
        private readonly List<CultureInfo> languages;
        private DateTime startDate;
        private string email;
        private string reference;
        private string ppsNumber;
        private WorkTypeData workType;
        private bool emailPayslip;
        private string emailPin;
        private CultureInfo language;
        private Country country;

        public AddPickerViewModel(Action<PickerData> pickerAdded, List<WorkTypeData> workTypes, List<string> teams, List<string> selectedLanguages, List<string> selectedCountries)
        {
            this.pickerAdded = pickerAdded;
            this.teams = teams;
            this.workTypes = workTypes;
            // The start date defaults to today with the time of day removed.
            startDate = DateTime.Now.Date;

            countries = Country.List.ToList();
            // Only neutral cultures are offered, meaning a language without a region, such as "en"
            // and not "en-GB". The invariant culture has an empty Name and is left out.
            languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name != string.Empty).ToList();

            // Going through the selected names in descending order and inserting each at index 0
            // leaves them in ascending order at the top. For example, with "de" and "fr" selected,
            // "fr" is moved first and then "de" goes in front of it, giving de, fr and then the
            // rest. Names with no matching culture are ignored.
            foreach (var selectedLanguage in selectedLanguages.OrderByDescending(l => l))
            {
                var culture = languages.FirstOrDefault(c => c.Name == selectedLanguage);
                if (culture != null)
                {
                    languages.Remove(culture);
                    languages.Insert(0, culture);
                }
            }

            // Same reordering as for languages, with countries matched by their two-letter code.
            foreach (var selectedLCountry in selectedCountries.OrderByDescending(l => l))
            {
                var country = countries.FirstOrDefault(c => c.TwoLetterCode == selectedLCountry);
                if (country != null)
                {
                    countries.Remove(country);
                    countries.Insert(0, country);
                }
            }
        }

        public string Forename
        {
            get { return forename; }
            set
            {
                forename = value;
                // CanAdd reads this field, so the view is told to read CanAdd again whenever the
                // field changes.
                NotifyOfPropertyChange(() => CanAdd);
                NotifyOfPropertyChange(() => Forename);
            }
        }

        public string Surname
        {
            get { return surname; }
            set
            {
                surname = value;
                NotifyOfPropertyChange(() => CanAdd);
                NotifyOfPropertyChange(() => Surname);
            }
        }

        public string Sticker
        {
            get { return sticker; }
            set
            {
                sticker = value;
                NotifyOfPropertyChange(() => CanAdd);
                NotifyOfPropertyChange(() => Sticker);
            }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                NotifyOfPropertyChange(() => StartDate);
            }
        }

        public WorkTypeData WorkType
        {
            get { return workType; }
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (Equals(value, workType)) return;
                workType = value;
                NotifyOfPropertyChange(() => WorkType);
            }
        }

        public List<WorkTypeData> WorkTypes { get { return workTypes; } }

        public List<Country> Countries { get { return countries; } }

        public List<CultureInfo> Languages { get { return languages; } }

        public string Team
        {
            get { return team; }
            set
            {
                team = value;
                NotifyOfPropertyChange(() => Team);
            }
        }

        public List<string> Teams
        {
            get { return teams; }
            set
            {
                teams = value;
                NotifyOfPropertyChange(() => Teams);
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                if (value == email) return;
                email = value;
                NotifyOfPropertyChange(() => Email);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public bool EmailPayslip
        {
            get { return emailPayslip; }
            set
            {
                if (value == emailPayslip) return;
                emailPayslip = value;
                NotifyOfPropertyChange(() => EmailPayslip);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public string EmailPin
        {
            get { return emailPin; }
            set
            {
                if (value == emailPin) return;
                emailPin = value;
                NotifyOfPropertyChange(() => EmailPin);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public string Reference
        {
            get { return reference; }
            set
            {
                if (value == reference) return;
                reference = value;
                NotifyOfPropertyChange(() => Reference);
            }
        }

        public string PPSNumber
        {
            get { return ppsNumber; }
            set
            {
                if (value == ppsNumber) return;
                ppsNumber = value;
                NotifyOfPropertyChange(() => PPSNumber);
            }
        }

        public CultureInfo Language
        {
            get { return language; }
            set
            {
                if (Equals(value, language)) return;
                language = value;
                NotifyOfPropertyChange("Language");
            }
        }

        public Country Country
        {
            get { return country; }
            set
            {
                if (Equals(value, country)) return;
                country = value;
                NotifyOfPropertyChange("Country");
            }
        }

        /// <summary>
        /// These two raise no change notification. Add copies them to the picker's Id and
        /// MachineEnabled.
        /// </summary>
        public Int32 LoginId { get; set; }
        public Boolean MachineEnabled { get; set; }

        /// <summary>
        /// Forename, surname and sticker must be non-blank. Email and PIN are required only when
        /// EmailPayslip is set. For example, with the names filled, EmailPayslip on, Email set and
        /// EmailPin blank, the result is false.
        /// </summary>
        public bool CanAdd
        {
            get
            {
                return !string.IsNullOrWhiteSpace(forename) && !string.IsNullOrWhiteSpace(surname) &&
                       !string.IsNullOrWhiteSpace(sticker) && (!EmailPayslip || (EmailPayslip && !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(EmailPin)));
            }
        }

        public void Add()
        {
            // Guards direct calls as well as the bound button, and it also blocks a repeat while
            // the forename is cleared below.
            if (!CanAdd) return;
            var picker = new PickerData();
            picker.Forename = forename;
            picker.Surname = surname;
            picker.Sticker = sticker;
            picker.Email = Email;
            picker.Team = Team;
            // The work type is optional: with none chosen, the picker gets a null guid and an
            // empty name.
            picker.WorkTypeGuid = WorkType?.Guid;
            picker.WorkTypeName = WorkType == null ? string.Empty : WorkType.Name;
            picker.StartDate = StartDate.Date;
            picker.Reference = Reference;
            picker.PPSNumber = PPSNumber;
            // Both flags are stored as "Y" or "N" strings and not as bools.
            picker.EmailPayslip = EmailPayslip ? "Y" : "N";
            picker.EmailPin = EmailPin;
            picker.Id = LoginId;
            picker.MachineEnabled = MachineEnabled ? "Y" : "N";
            // Language and country are optional, and their code and display-name fields stay null
            // when none is chosen.
            picker.Language = Language?.Name;
            picker.LanguageName = Language?.DisplayName;
            picker.Nationality = Country?.TwoLetterCode;
            picker.NationalityName = Country?.Name;

            // The field is cleared without notification, so CanAdd is false while the request is
            // pending and a repeated Add returns at the guard. The failure branch puts the value
            // back.
            forename = null;

            var request = new AddPickerRequest { Picker = picker };
            var dispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
            // The callback closes the modal and reports the picker when ex is not set; otherwise
            // the forename is restored and the form stays open.
            dispatcher.Execute<AddPickerRequest, AddPickerResponse>(request, (req, res, ex) =>
            {
                // Restoring through the property raises notifications, so both the text box and
                // CanAdd refresh and the user can try again.
                if (ex != null)
                {
                    Forename = picker.Forename;
                    return;
                }
                // Read before Close, because Close sets the field to null.
                var handler = pickerAdded;
                Close();
                if (handler != null)
                    handler(picker);
            });
        }

        public void Cancel()
        {
            // Asks for confirmation only when forename, surname or sticker has text. Answering No
            // keeps the form open.
            if (!string.IsNullOrWhiteSpace(forename) || !string.IsNullOrWhiteSpace(surname) ||
                !string.IsNullOrWhiteSpace(sticker))
            {
                if (MessageBox.Show(Locale.Current.GetText("CANCEL_ADD_PICKER"),
                    Locale.Current.GetText("CANCEL"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }
            this.Close();
        }

        public override void Close()
        {
            // Runs the base close, then drops the callback so it cannot fire later, then removes
            // the modal from the shell.
            base.Close();
            pickerAdded = null;
            this.shell.CloseModalView(true);
        }
    }
}
