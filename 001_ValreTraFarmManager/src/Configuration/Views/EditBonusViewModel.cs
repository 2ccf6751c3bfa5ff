/*
 * Backs a modal dialog that either creates a new work-type bonus or edits an existing one,
 * depending on which constructor is used. The edit constructor copies the bonus's fields into view
 * properties and derives Type from the bonus's concrete class (weekday, date or pick-rate). The
 * add constructor only records the work type and the add callback. Save then either builds a new
 * bonus of the class matching Type or writes the properties back onto the existing object, passes
 * it to the callback for that mode, and closes the modal. Changes to Name, Type and the picking
 * minimums re-raise CanSave.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    public class EditBonusViewModel : ModalViewModelBase
    {
        /// <summary>
        /// Null in add mode until Save, when Add assigns the newly built bonus. The edit
        /// constructor needs a non-null bonus because it reads its fields straight away.
        /// </summary>
        private IWorkTypeBonus bonus;
        /// <summary>
        /// Only the callbacks for the active mode are set: edited and delete by the edit
        /// constructor, add by the add constructor. The others stay null.
        /// </summary>
        private readonly Action<IWorkTypeBonus> edited;
        private readonly Action<IWorkTypeBonus> delete;
        private readonly Action<IWorkTypeBonus> add;
        private bool isAdd;

        private string name;
        /// <summary>
        /// Set only in add mode. Add stamps it onto the new bonus as its WorkTypeGuid, while Edit
        /// leaves the existing bonus's work type as it is.
        /// </summary>
        private readonly Guid workType;
        private BonusPayType payType;
        private WorkTypeBonusType type;
        private readonly List<DayOfWeek> dayOfWeeks = new List<DayOfWeek> {DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday};
        private readonly List<WorkTypeBonusType> types = new List<WorkTypeBonusType> {WorkTypeBonusType.Picking, WorkTypeBonusType.Weekly, WorkTypeBonusType.Date};
        /// <summary>
        /// The position of each label is tied to the index mapping in BonusPayType, so reordering
        /// the labels changes which pay type each one selects. The weight label is built from
        /// FarmConfiguration.WeightUnit when the view model is created.
        /// </summary>
        private readonly List<string> bonusPayTypes = new List<string> {"Product Bonus Price", "Fixed Value", "Percentage", $"Per {FarmConfiguration.WeightUnit}", "Per Hour"};
        private decimal minimumWeight;
        private decimal minimumRate;
        private bool statutory;

        public EditBonusViewModel(IWorkTypeBonus bonus, Action<IWorkTypeBonus> edited, Action<IWorkTypeBonus> delete)
        {
            this.bonus = bonus;
            this.edited = edited;
            this.delete = delete;
            Name = bonus.Description;
            this.payType = bonus.Type;
            Value = bonus.Value;
            Statutory = bonus.Statutory;

            // Type comes from the bonus's concrete class, and only the extra fields that class
            // carries are loaded into the view.
            if (bonus is WeekDayBonus weekDayBonus)
            {
                Type = WorkTypeBonusType.Weekly;
                DayOfWeek = weekDayBonus.DayOfWeek;
            }
            else if (bonus is DateBonus dateBonus)
            {
                Date = dateBonus.Date;
                Type = WorkTypeBonusType.Date;
            }
            else if (bonus is PickRateBonus pickRate)
            {
                Type = WorkTypeBonusType.Picking;
                MinimumWeight = pickRate.TotalWeight;
                MinimumRate = pickRate.WeightPerHour;
                IsTotalWeight = pickRate.IsTotalWeight;
                IsWeightPerHour = pickRate.IsWeightPerHour;
            }
        }

        public EditBonusViewModel(Guid workType, Action<IWorkTypeBonus> add)
        {
            this.workType = workType;
            this.add = add;
            this.edited = null;
            this.delete = null;
            // Nothing else is set here, so Name is null and CanSave stays false until the user
            // enters a name.
            IsAdd = true;
        }

        public bool IsAdd
        {
            get => isAdd;
            set
            {
                isAdd = value;
                NotifyOfPropertyChange(nameof(IsAdd));
                NotifyOfPropertyChange(nameof(IsNotAdd));
            }
        }

        public bool IsNotAdd
        {
            get => !IsAdd;
            set { }
        }
        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        /// <summary>
        /// Raises every flag derived from Type so the view can switch between the day, date and
        /// picking inputs. It also re-evaluates CanSave because the picking minimums only count for
        /// Picking.
        /// </summary>
        public WorkTypeBonusType Type
        {
            get => type;
            set
            {
                type = value;
                NotifyOfPropertyChange(nameof(Type));
                NotifyOfPropertyChange(nameof(IsPicking));
                NotifyOfPropertyChange(nameof(IsNotPicking));
                NotifyOfPropertyChange(nameof(IsDate));
                NotifyOfPropertyChange(nameof(IsDayOfWeek));
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        public List<WorkTypeBonusType> Types
        {
            get => types;
            set { }
        }
        public bool IsPicking
        {
            get => Type == WorkTypeBonusType.Picking;
            set { }
        }
        public bool IsNotPicking
        {
            get => !IsPicking;
            set { }
        }

        public bool IsDate
        {
            get => Type == WorkTypeBonusType.Date;
            set { }
        }

        public bool IsDayOfWeek
        {
            get => Type == WorkTypeBonusType.Weekly;
            set { }
        }

        public List<string> BonusPayTypes => bonusPayTypes;


        /// <summary>
        /// Maps payType to a label index: ProductBonusPrice gives 0, FixedValue 1, WeightUnit 3 and
        /// HourlyValue 4. Any other value gives 2, the Percentage label.
        /// </summary>
        public string BonusPayType
        {
            get => BonusPayTypes[payType == Entities.BonusPayType.ProductBonusPrice ? 0 : payType == Entities.BonusPayType.FixedValue ? 1 : payType == Entities.BonusPayType.WeightUnit ? 3  : payType == Entities.BonusPayType.HourlyValue ? 4 : 2];
            set
            {
                // Looks the label up by its position. For example, "Per Hour" gives 4 and so
                // HourlyValue. Index 1 and any string not in the list (IndexOf returns -1) both
                // fall to FixedValue.
                switch (bonusPayTypes.IndexOf(value))
                {
                    case 0:
                        payType = Entities.BonusPayType.ProductBonusPrice;
                        break;
                    case 2:
                        payType = Entities.BonusPayType.Percentage;
                        break;
                    case 3:
                        payType = Entities.BonusPayType.WeightUnit;
                        break;
                    case 4:
                        payType = Entities.BonusPayType.HourlyValue;
                        break;
                    default:
                        payType = Entities.BonusPayType.FixedValue;
                        break;
                }
                NotifyOfPropertyChange(nameof(IsPercent));
                NotifyOfPropertyChange(nameof(IsFixedValue));
                NotifyOfPropertyChange(nameof(IsProductBonusPrice));
                NotifyOfPropertyChange(nameof(IsNotProductBonusPrice));
            }
        }

        public bool IsPercent => payType == Entities.BonusPayType.Percentage;

        /// <summary>
        /// The hourly and per-weight pay types count as fixed amounts, so all three report true
        /// here.
        /// </summary>
        public bool IsFixedValue => payType == Entities.BonusPayType.FixedValue || payType == Entities.BonusPayType.HourlyValue || payType == Entities.BonusPayType.WeightUnit;

        public bool IsProductBonusPrice => payType == Entities.BonusPayType.ProductBonusPrice;
        public bool IsNotProductBonusPrice => payType != Entities.BonusPayType.ProductBonusPrice;

        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// DayOfWeeks and DaysOfWeek both return the same seven-day list, which starts on Sunday.
        /// </summary>
        public List<DayOfWeek> DayOfWeeks
        {
            get => dayOfWeeks;
            set { }
        }

        public List<DayOfWeek> DaysOfWeek
        {
            get => dayOfWeeks;
            set { }
        }

        public DateTime Date { get; set; }

        public decimal Value { get; set; }

        public bool Statutory
        {
            get => statutory;
            set
            {
                if (value.Equals(statutory))
                {
                    return;
                }
                statutory = value;
                NotifyOfPropertyChange(() => Statutory);
            }
        }


        // picking bonus properties
        public bool IsTotalWeight { get; set; }
        public bool IsWeightPerHour { get; set; }

        public decimal MinimumWeight
        {
            get => minimumWeight;
            set
            {
                minimumWeight = value;
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        public decimal MinimumRate
        {
            get => minimumRate;
            set
            {
                minimumRate = value;
                NotifyOfPropertyChange(nameof(CanSave));
            }
        }

        public bool CanSave
        {
            // A non-blank name is always required. A picking bonus also needs at least one
            // positive minimum: weight 0 with rate 12 passes, but both 0 fails. Other types ignore
            // the minimums.
            get => !string.IsNullOrWhiteSpace(Name) && (Type != WorkTypeBonusType.Picking || (MinimumWeight > decimal.Zero || MinimumRate > decimal.Zero));
            set { }
        }

        public void Save()
        {
            // A null bonus means the add constructor was used, since the edit constructor cannot
            // run with a null bonus.
            if (bonus == null)
            {
                Add();
            }
            else
            {
                Edit();
            }

            shell.CloseModalView();
        }

        private void Edit()
        {
            // Updates the existing object in place, so the edited callback receives the same
            // instance that was passed in.
            if (bonus is WeekDayBonus weekDayBonus)
            {
                weekDayBonus.DayOfWeek = DayOfWeek;
            }
            else if (bonus is DateBonus dateBonus)
            {
                dateBonus.Date = Date;
            }
            else if (bonus is PickRateBonus pickRate)
            {
                pickRate.TotalWeight = MinimumWeight;
                pickRate.WeightPerHour = MinimumRate;
                pickRate.IsTotalWeight = IsTotalWeight;
                pickRate.IsWeightPerHour = IsWeightPerHour;
            }

            bonus.Description = Name;
            bonus.Type = payType;
            bonus.Value = Value;
            bonus.Statutory = Statutory;
            edited(bonus);
        }

        private void Add()
        {
            // Any Type other than Date or Picking, including Weekly, produces a WeekDayBonus.
            if (Type == WorkTypeBonusType.Date)
            {
                bonus = new DateBonus
                {
                    Date = Date
                };
            }
            else if (Type == WorkTypeBonusType.Picking)
            {
                // The two flags come from whether each minimum is positive, not from the
                // IsTotalWeight and IsWeightPerHour properties. For example, weight 50 with rate 0
                // gives IsTotalWeight true and IsWeightPerHour false.
                bonus = new PickRateBonus
                {
                    IsTotalWeight = MinimumWeight > decimal.Zero,
                    IsWeightPerHour = MinimumRate > decimal.Zero,
                    WeightPerHour = MinimumRate,
                    TotalWeight = MinimumWeight,
                };
            }
            else
            {
                bonus = new WeekDayBonus
                {
                    DayOfWeek = DayOfWeek
                };
            }

            bonus.Description = Name;
            bonus.WorkTypeGuid = workType;
            bonus.Type = payType;
            bonus.Value = Value;
            bonus.Statutory = Statutory;
            add(bonus);
        }

        public void Delete()
        {
            // In add mode delete is null, so this only closes the dialog.
            if (delete != null && bonus != null)
            {
                 delete(bonus);
            }
            
            shell.CloseModalView();
        }

        public void Cancel()
        {
            // Nothing is written to the bonus because only Save calls Edit, so closing here
            // discards every change.
            shell.CloseModalView();
        }
    }
}
