/*
 * Edits one picker in a modal. The constructor copies the picker's fields into bindable properties
 * and moves the caller's preferred languages and countries to the top of the choice lists. Save
 * writes the properties back into the same PickerData instance, sends an UpdatePickerRequest
 * through the request dispatcher and, on success, closes and calls the updated callback. Delete
 * asks for confirmation, sends a DeactivatePickerRequest and calls removed. Close clears both
 * callbacks, so each response handler copies its callback to a local before closing.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace ValreTra.FarmManager.Picking.Views
{
    public class UpdatePickerViewModel : ModalViewModelBase
    {
        /// <summary>
        /// Save writes the edits into this instance before the request is sent, so if the request
        /// fails the caller's object already holds the new values.
        /// </summary>
        private readonly PickerData picker;

        private string team;

        private List<string> teams;

        private string forename;

        private string surname;

        private string sticker;

        private DateTime startDate;

        private string email;

        private string reference;

        private string ppsNumber;

        private Action<PickerData> updated;

        private Action<PickerData> removed;

        private WorkTypeData workType;

        private bool emailPayslip;

        private string emailPin;

        private CultureInfo language;

        private Country country;

        private readonly List<Country> countries;

        private readonly List<CultureInfo> languages;

        public string Forename
        {
            get
            {
                return forename;
            }
            set
            {
                forename = value;
                // Forename, Surname, Sticker, Email, EmailPayslip and EmailPin all feed CanSave,
                // so their setters raise CanSave too; the other properties do not.
                this.NotifyOfPropertyChange(() => CanSave);
                this.NotifyOfPropertyChange(() => Forename);
            }
        }

        public string Surname
        {
            get
            {
                return surname;
            }
            set
            {
                surname = value;
                this.NotifyOfPropertyChange(() => CanSave);
                this.NotifyOfPropertyChange(() => Surname);
            }
        }

        public string Sticker
        {
            get
            {
                return sticker;
            }
            set
            {
                sticker = value;
                this.NotifyOfPropertyChange(() => CanSave);
                this.NotifyOfPropertyChange(() => Sticker);
            }
        }

        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                this.NotifyOfPropertyChange(() => StartDate);
            }
        }

        public WorkTypeData WorkType
        {
            get
            {
                return workType;
            }
            set
            {
                if (!object.Equals(value, workType))
                {
                    workType = value;
                    this.NotifyOfPropertyChange(() => WorkType);
                }
            }
        }

        /// <summary>
        /// Kept as passed in; WorkType is looked up in this list by Guid.
        /// </summary>
        public List<WorkTypeData> WorkTypes { get; }

        public List<Country> Countries
        {
            get { return countries; }
        }

        public List<CultureInfo> Languages
        {
            get { return languages; }
        }

        public string Team
        {
            get
            {
                return team;
            }
            set
            {
                team = value;
                this.NotifyOfPropertyChange(() => Team);
            }
        }

        public List<string> Teams
        {
            get
            {
                return teams;
            }
            set
            {
                teams = value;
                this.NotifyOfPropertyChange(() => Teams);
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                // Unchanged values return early, so no notifications are raised.
                if (value == email) return;

                email = value;
                this.NotifyOfPropertyChange(() => CanSave);
                this.NotifyOfPropertyChange(() => Email);
            }
        }

        public string Reference
        {
            get { return reference; }
            set
            {
                if (value == reference) return;
                reference = value;
                this.NotifyOfPropertyChange(() => Reference);
            }
        }

        public string PPSNumber
        {
            get { return ppsNumber; }
            set
            {
                if (value == ppsNumber) return;
                ppsNumber = value;
                this.NotifyOfPropertyChange(() => PPSNumber);
            }
        }

        public bool EmailPayslip
        {
            get { return emailPayslip; }
            set
            {
                if (value == emailPayslip) return;
                emailPayslip = value;
                this.NotifyOfPropertyChange(() => EmailPayslip);
                this.NotifyOfPropertyChange(() => CanSave);
            }
        }

        public string EmailPin
        {
            get { return emailPin; }
            set
            {
                if (value == emailPin) return;
                emailPin = value;
                this.NotifyOfPropertyChange(() => EmailPin);
                this.NotifyOfPropertyChange(() => CanSave);
            }
        }

        /// <summary>
        /// LoginId and MachineEnabled raise no change notifications; they only carry values between
        /// the constructor and Save.
        /// </summary>
        public int LoginId { get; set; }

        public bool MachineEnabled { get; set; }

        public CultureInfo Language
        {
            get { return language; }
            set
            {
                if (object.Equals(value, language)) return;
                language = value;
                this.NotifyOfPropertyChange(() => Language);
            }
        }

        public Country Country
        {
            get { return country; }
            set
            {
                if (object.Equals(value, country)) return;
                country = value;
                this.NotifyOfPropertyChange(() => Country);
            }
        }

        public UpdatePickerViewModel(PickerData picker, List<WorkTypeData> workTypes, List<string> teamss, List<string> selectedLanguages, List<string> selectedCountries, Action<PickerData> updated, Action<PickerData> removed)
        {
            this.picker = picker;
            WorkTypes = workTypes;
            // we cache the countries as want to modify this list adding the selected countries first
            countries = Common.Country.List.ToList();
            // we cache the languages as want to modify this list adding the selected languages first
            languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name != string.Empty).ToList();
            // Descending order plus insertion at index 0 leaves the selections on top in ascending
            // order: selected "de" and "fr" moves "fr" first, then "de", giving "de", "fr", then
            // the rest. Names that match no neutral culture are skipped.
            foreach (string selectedLanguage in selectedLanguages.OrderByDescending(l => l))
            {
                var choice = languages.FirstOrDefault(c => c.Name == selectedLanguage);
                if (choice != null)
                {
                    languages.Remove(choice);
                    languages.Insert(0, choice);
                }
                }

            // Works the same way as the language block, matching on the two-letter code.
            foreach (string selectedLCountry in selectedCountries.OrderByDescending(l => l))
            {
                var countryChoice = countries.FirstOrDefault(c => c.TwoLetterCode == selectedLCountry);
                if (countryChoice is not null)
                {
                    countries.Remove(countryChoice);
                    countries.Insert(0, countryChoice);
                }
            }

            Forename = picker.Forename;
            Surname = picker.Surname;
            Sticker = picker.Sticker;
            // A null WorkTypeGuid is matched as Guid.Empty; if no work type carries that Guid,
            // WorkType stays null and Save then writes a null Guid and an empty name.
            WorkType = workTypes.FirstOrDefault(wkt => wkt.Guid == picker.WorkTypeGuid.GetValueOrDefault(Guid.Empty));
            StartDate = picker.StartDate;
            // Teams is assigned before Team, so the list is already in place when the selected
            // team is set.
            Teams = teamss;
            Team = picker.Team;
            Email = picker.Email;
            Reference = picker.Reference;
            PPSNumber = picker.PPSNumber;
            // Only "Y" in any case counts as true. Null or any other text is false, and Save
            // writes back "Y" or "N", so a stored "y" becomes "Y".
            MachineEnabled = string.Equals(picker.MachineEnabled, "Y", StringComparison.OrdinalIgnoreCase);
            LoginId = picker.Id;
            EmailPin = picker.EmailPin;
            EmailPayslip = string.Equals(picker.EmailPayslip, "Y", StringComparison.OrdinalIgnoreCase);
            // A code that matches no country leaves Country null, so Save would clear the picker's
            // Nationality and NationalityName.
            Country = string.IsNullOrWhiteSpace(picker.Nationality) ? null : this.Countries.FirstOrDefault(c => c.TwoLetterCode == picker.Nationality);
            Language = string.IsNullOrWhiteSpace(picker.Language) ? null : this.languages.FirstOrDefault(l => l.Name == picker.Language);

            // The callbacks are assigned last; none of the setters above uses them.
            this.updated = updated;
            this.removed = removed;
        }

        public void Delete()
        {
            // Answering No leaves the picker untouched and sends no request.
            if (MessageBox.Show(Locale.Current.GetText("PICKER_DELETE"), Locale.Current.GetText("DELETE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                IRequestDispatcher instance = ServiceLocator.Current.GetInstance<IRequestDispatcher>();

                DeactivatePickerRequest request = new DeactivatePickerRequest { Picker = picker };
                instance.Execute<DeactivatePickerRequest, DeactivatePickerResponse>(request, delegate (DeactivatePickerRequest req, DeactivatePickerResponse res, Exception ex)
                {
                    MessageHud.Dismiss();
                    if (ex != null)
                    {
                        MessageBox.Show(ex.Message);
                        return;
                    }
                    // Close sets removed to null, so it is read before Close runs.
                    Action<PickerData> value = removed;
                    Close();
                    if (value != null)
                    {
                        value(picker);
                    }
                });
            }
        }

        public bool CanSave
        {
            get
            {
                // Caliburn.Micro uses this as the guard for Save by naming convention. With
                // EmailPayslip on, Email "a@b" and a blank EmailPin, the result is false; with
                // EmailPayslip off, Email and EmailPin are ignored.
                return !string.IsNullOrWhiteSpace(this.forename) 
                    && !string.IsNullOrWhiteSpace(this.surname) 
                    && !string.IsNullOrWhiteSpace(this.sticker)
                    && (!this.EmailPayslip || (this.EmailPayslip && !string.IsNullOrWhiteSpace(this.Email) && !string.IsNullOrWhiteSpace(this.EmailPin)));
            }
        }

        public void Save()
        {
            // The name check is case-sensitive: changing "ann" to "Ann" still asks, and answering
            // No returns before anything is written.
            if (!string.Equals(this.forename, this.picker.Forename) || !string.Equals(surname, picker.Surname))
            {
                if (MessageBox.Show(Locale.Current.GetText("PICKER_CHANGE_NAME"), Locale.Current.GetText("PICKER_CHANGE_NAME_CAPTION"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return;
                }
            }

            picker.Forename = forename;
            picker.Surname = surname;
            picker.Sticker = sticker;
            picker.WorkTypeGuid = WorkType?.Guid;
            // The name is written as an empty string rather than null when no work type is chosen.
            picker.WorkTypeName = WorkType is null ? String.Empty : WorkType.Name;
            // The time of day is dropped, so only the date is sent.
            picker.StartDate = StartDate.Date;
            picker.Team = Team;
            picker.Email = Email;
            picker.Reference = Reference;
            picker.PPSNumber = PPSNumber;
            picker.MachineEnabled = MachineEnabled ? "Y" : "N";
            picker.Id = LoginId;
            picker.EmailPin = EmailPin;
            picker.EmailPayslip = EmailPayslip ? "Y" : "N";
            // A null Language or Country clears both the code and the display name.
            picker.Language = Language?.Name;
            picker.LanguageName = Language?.DisplayName;
            picker.Nationality = Country?.TwoLetterCode;
            picker.NationalityName = Country?.Name;

            // The hud stays up until the response handler dismisses it, whether the request
            // succeeds or fails.
            MessageHud.Show("Updating");

            IRequestDispatcher instance = ServiceLocator.Current.GetInstance<IRequestDispatcher>();

            UpdatePickerRequest request = new UpdatePickerRequest { Picker = picker };
            instance.Execute<UpdatePickerRequest, UpdatePickerResponse>(request, (req, res, ex) =>
            {
                MessageHud.Dismiss();
                if (ex != null)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                // Close clears updated, so it is read first; on an error the modal stays open and
                // the callback is not called.
                var value = updated;
                Close();
                if (value != null)
                {
                    value(picker);
                }
            });
        }

        public override void Close()
        {
            base.Close();
            // The callbacks are cleared so they cannot run again through this instance once the
            // modal has closed.
            this.updated = null;
            this.removed = null;
            this.shell.CloseModalView();
        }

        public void Cancel()
        {
            // Neither callback runs, and the picker is left as it was because Save writes nothing
            // until it is called.
            Close();
        }
    }
}
