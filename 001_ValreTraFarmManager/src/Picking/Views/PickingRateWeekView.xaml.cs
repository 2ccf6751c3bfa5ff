/*
 * Lets the user pick a weekday and one of three week choices, works out the report's start date
 * from them, lays out seven consecutive day headings, and prints the loaded picking rates.
 * Show(dow) sets SelectedDayOfWeek and then SelectedWeek. Each setter calls WorkOutDate, which
 * assigns Date, and a changed Date raises DateSelected so a listener can load data and pass it to
 * Display. Display derives DayOne to DaySeven from the field date and stores the rates. Print
 * copies the rates in the order of their default collection view and builds a landscape
 * FlowDocument: a title table, then a 28-column detail table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PickingRateWeekView.xaml
    /// </summary>
    public partial class PickingRateWeekView
    {
        /// <summary>
        /// The view's own code only loads its XAML; the data and behaviour sit in
        /// PickingRateWeekViewModel.
        /// </summary>
        public PickingRateWeekView()
        {
            InitializeComponent();
        }
    }



    /// <summary>
    /// The setters for day, week and Date chain into one another through WorkOutDate and the two
    /// events. Assigning one property can therefore change Date and raise DateSelected and
    /// DayOfWeekChanged.
    /// </summary>
    public class PickingRateWeekViewModel
        : ValreTra.FarmManager.UI.ViewModelBase, IPickingRateWeekView
    {
        /// <summary>
        /// Gets or sets the day of weeks.
        /// </summary>
        public List<DayOfWeek> DayOfWeeks { get; set; }

        /// <summary>
        /// Gets or sets the week to show.
        /// </summary>
        public List<PickingRatePerWeekView> WeekToShow { get; set; }

        /// <summary>
        /// Holds Sunday until first set, because Sunday is the default DayOfWeek value. Assigning
        /// Sunday before any other day hits the early return, so no date is worked out and no
        /// DayOfWeekChanged is raised.
        /// </summary>
        private DayOfWeek selectedDayOfWeek;
        /// <summary>
        /// Gets or sets the selected day of week.
        /// </summary>
        public DayOfWeek SelectedDayOfWeek
        {
            get { return selectedDayOfWeek; }
            set
            {
                if (value == selectedDayOfWeek) return;
                selectedDayOfWeek = value;
                NotifyOfPropertyChange(() => SelectedDayOfWeek);

                // Recomputes Date for the new day. While no week is selected, or the "Select date"
                // entry is selected, WorkOutDate leaves Date as it is.
                WorkOutDate();

                // Raised after WorkOutDate, so listeners see a Date that already matches the new
                // day.
                if (DayOfWeekChanged != null)
                    DayOfWeekChanged(selectedDayOfWeek);
            }
        }

        /// <summary>
        /// Always one of the WeekToShow instances or null. PickingRatePerWeekView does not override
        /// Equals, so every comparison against it is by reference.
        /// </summary>
        private PickingRatePerWeekView selectedWeek;
        public PickingRatePerWeekView SelectedWeek
        {
            get { return selectedWeek; }
            set
            {
                if (Equals(value, selectedWeek)) return;
                selectedWeek = value;
                NotifyOfPropertyChange(() => SelectedWeek);

                // Index 2 is the "Select date" entry. Choosing it shows the date input, and
                // WorkOutDate then skips its own calculation.
                ShowDate = selectedWeek == WeekToShow[2];

                WorkOutDate();
            }
        }

        /// <summary>
        /// Set either by WorkOutDate or directly while "Select date" is chosen. It is the first of
        /// the seven days that Display lays out.
        /// </summary>
        private DateTime date;
        /// <summary>
        /// The date the user wants to report on, us the day selected from the drop down to work out what day last week, and what was it two weeks ago
        /// </summary>
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (value.Equals(date)) return;
                date = value;
                NotifyOfPropertyChange(() => Date);

                // Raised only when the value actually changes. If the recomputed date equals the
                // current one, no reload is requested.
                if (DateSelected != null)
                    DateSelected(date);
            }
        }

        private bool showDate;
        /// <summary>
        /// Gets or sets a value indicating whether [show date].
        /// </summary>
        public bool ShowDate
        {
            get { return showDate; }
            set
            {
                if (value.Equals(showDate)) return;
                showDate = value;
                NotifyOfPropertyChange(() => ShowDate);
            }
        }

        /// <summary>
        /// Works the out date.
        /// </summary>
        private void WorkOutDate()
        {
            DayOfWeek dow = SelectedDayOfWeek;
            PickingRatePerWeekView week = selectedWeek;

            // "Select date" keeps whatever Date was entered, and with no week chosen there is
            // nothing to compute.
            if (week == null || week == WeekToShow[2])
                return;

            // Index 0 ("This week") means the most recent occurrence of the weekday. Any other
            // entry here ("Last week") means the occurrence before it.
            int weekNumber = week == WeekToShow[0] ? 1 : 2;

            // The time part is dropped, so Date and the day headings are midnight values.
            DateTime cur = DateTime.Now.Date;

            // If today is the chosen weekday, "This week" is today and "Last week" is exactly
            // seven days back.
            if (cur.DayOfWeek == dow)
            {
                Date = weekNumber == 1 ? cur : cur.AddDays(-7.0);
                return;
            }

            int count = 0;
            bool found = false;

            // Walks back one day at a time and counts matches of the weekday until weekNumber of
            // them have been seen. The loop ends within 14 steps. Example: today is Wednesday and
            // the chosen day is Monday. Tuesday does not match; Monday (two days back) gives count
            // 1, which is "This week"; the next Monday (nine days back) gives count 2, which is
            // "Last week".
            while (!found)
            {
                cur = cur.AddDays(-1.0);

                if (cur.DayOfWeek == dow)
                    count++;

                if (count == weekNumber)
                    found = true;
            }

            // The assignment goes through the property, so it raises DateSelected when the value
            // changed.
            Date = cur;
        }

        public override string Title
        {
            get { return "Weekly Picking Rate"; }
        }

        /// <summary>
        /// Opens the report on the given weekday with "This week" selected.
        /// </summary>
        public void Show(DayOfWeek dow)
        {
            Show();

            // Clears the content panel and then places this view model in it.
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);

            // The day must be set before the week: while the week is still null, the day setter's
            // WorkOutDate returns early. Setting SelectedWeek then computes Date with the new day
            // already in place. If the same day and week are already selected, neither setter does
            // anything and no events are raised.
            SelectedDayOfWeek = dow;
            SelectedWeek = WeekToShow[0];
        }

        /// <summary>
        /// Subscribers receive every new Date. The shown code calls Display with the fetched rates.
        /// </summary>
        public event Action<DateTime> DateSelected;

        /// <summary>
        /// Display the report
        /// </summary>
        /// <param name="pickingRates">The picker details.</param>
        public void Display(List<PickingRateWeek> pickingRates)
        {
            // Reads the field, not the property, so the headings follow the current Date. Example:
            // a Monday date gives DayOne to DaySeven as Monday to Sunday.
            DayOne = date;
            DayTwo = date.AddDays(1.0);
            DayThree = date.AddDays(2.0);
            DayFour = date.AddDays(3.0);
            DayFive = date.AddDays(4.0);
            DaySix = date.AddDays(5.0);
            DaySeven = date.AddDays(6.0);

            // PickingRates is set after the day headings, so HasPickingRates and the rates change
            // notice come with the dates already updated.
            PickingRates = pickingRates;
        }

        /// <summary>
        /// Raised after SelectedDayOfWeek changes, following the date recalculation.
        /// </summary>
        public event Action<DayOfWeek> DayOfWeekChanged;

        private List<PickingRateWeek> pickingRates;
        /// <summary>
        /// Gets or sets the picking rates.
        /// </summary>
        public List<PickingRateWeek> PickingRates
        {
            get { return pickingRates; }
            set
            {
                // Equals here is reference equality for lists, so assigning the same list instance
                // again raises no change.
                if (Equals(value, pickingRates)) return;
                pickingRates = value;
                NotifyOfPropertyChange(() => PickingRates);

                // False for both null and an empty list.
                HasPickingRates = pickingRates != null && pickingRates.Count > 0;
            }
        }

        private bool hasPickingRates;
        public bool HasPickingRates
        {
            get { return hasPickingRates; }
            set
            {
                if (value.Equals(hasPickingRates)) return;
                hasPickingRates = value;
                NotifyOfPropertyChange(() => HasPickingRates);
            }
        }


        #region DayOne


        /// <summary>
        /// DayOne to DaySeven are filled only by Display. They supply the printed date headings in
        /// order, one day apart.
        /// </summary>
        private DateTime dayOne;
        public DateTime DayOne
        {
            get { return dayOne; }
            set
            {
                if (value.Equals(dayOne)) return;
                dayOne = value;
                NotifyOfPropertyChange(() => DayOne);
            }
        }

        #endregion


        private DateTime dayTwo;
        public DateTime DayTwo
        {
            get { return dayTwo; }
            set
            {
                if (value.Equals(dayTwo)) return;
                dayTwo = value;
                NotifyOfPropertyChange(() => DayTwo);
            }
        }

        private DateTime dayThree;
        public DateTime DayThree
        {
            get { return dayThree; }
            set
            {
                if (value.Equals(dayThree)) return;
                dayThree = value;
                NotifyOfPropertyChange(() => DayThree);
            }
        }

        private DateTime dayFour;
        public DateTime DayFour
        {
            get { return dayFour; }
            set
            {
                if (value.Equals(dayFour)) return;
                dayFour = value;
                NotifyOfPropertyChange(() => DayFour);
            }
        }

        private DateTime dayFive;
        public DateTime DayFive
        {
            get { return dayFive; }
            set
            {
                if (value.Equals(dayFive)) return;
                dayFive = value;
                NotifyOfPropertyChange(() => DayFive);
            }
        }

        private DateTime daySix;
        public DateTime DaySix
        {
            get { return daySix; }
            set
            {
                if (value.Equals(daySix)) return;
                daySix = value;
                NotifyOfPropertyChange(() => DaySix);
            }
        }

        private DateTime daySeven;
        public DateTime DaySeven
        {
            get { return daySeven; }
            set
            {
                if (value.Equals(daySeven)) return;
                daySeven = value;
                NotifyOfPropertyChange(() => DaySeven);
            }
        }

        public PickingRateWeekViewModel()
        {
            // Monday comes first, so this sets the order of the weekday list shown to the user.
            DayOfWeeks = new List<DayOfWeek>();
            DayOfWeeks.Add(DayOfWeek.Monday);
            DayOfWeeks.Add(DayOfWeek.Tuesday);
            DayOfWeeks.Add(DayOfWeek.Wednesday);
            DayOfWeeks.Add(DayOfWeek.Thursday);
            DayOfWeeks.Add(DayOfWeek.Friday);
            DayOfWeeks.Add(DayOfWeek.Saturday);
            DayOfWeeks.Add(DayOfWeek.Sunday);

            // The code relies on these positions: 0 is "This week", 1 is "Last week" and 2 is
            // "Select date".
            WeekToShow = new List<PickingRatePerWeekView>();
            WeekToShow.Add(new PickingRatePerWeekView(){Name = "This week"});
            WeekToShow.Add(new PickingRatePerWeekView(){Name = "Last week"});
            WeekToShow.Add(new PickingRatePerWeekView(){Name = "Select date"});
        }

        /// <summary>
        /// Gets the weight unit.
        /// </summary>
        /// <value>The weight unit.</value>
        public WeightUnit WeightUnit
        {
            // Read from FarmConfiguration on every get, so nothing is cached here.
            get { return FarmConfiguration.WeightUnit; }
        }

        /// <summary>
        /// Print
        /// </summary>
        public void Print()
        {
            List<PickingRateWeek> pickers = new List<PickingRateWeek>();

            // Reads the rates through the collection's default view. Any sorting or filtering
            // applied by bound controls on that view therefore carries over into the printed
            // order.
            ICollectionView view = CollectionViewSource.GetDefaultView(PickingRates);
            foreach (PickingRateWeek pickingRateWeek in view)
            {
                pickers.Add(pickingRateWeek);
            }

            FlowDocument printDoc = BuildDocument(pickers);
            PrintPreview preview = new PrintPreview();
            // Shown in landscape, since the detail table has 28 columns.
            preview.Show(printDoc, System.Printing.PageOrientation.Landscape, true);
        }

        /// <summary>
        /// Builds the document.
        /// </summary>
        /// <returns></returns>
        private FlowDocument BuildDocument(List<PickingRateWeek> pickers)
        {
            FlowDocument doc = new FlowDocument();
            doc.FontSize = 12.0;

            BuildHeader(doc);
            BuildDetail(pickers, doc);

            return doc;
        }

        /// <summary>
        /// Builds the detail.
        /// </summary>
        /// <param name="pickers">The pickers.</param>
        /// <param name="doc">The document.</param>
        private void BuildDetail(List<PickingRateWeek> pickers, FlowDocument doc)
        {
            Table detailTable = new Table();
            doc.Blocks.Add(detailTable);

            //columns
            for (int i = 0; i < 28; i++)
            {
                // 28 columns: 4 for the picker, then 8 groups of 3 (seven days plus the week
                // total), each group holding weight, hours and weight per hour.
                detailTable.Columns.Add(new TableColumn());
            }

            TableRowGroup detailGroup = new TableRowGroup();
            detailTable.RowGroups.Add(detailGroup);

            TableRow topRow = new TableRow();
            detailGroup.Rows.Add(topRow);
            // An empty 4-column cell keeps the date headings lined up above the day groups rather
            // than above the picker column.
            topRow.Cells.Add(new TableCell() { ColumnSpan = 4 });
            // Each of the eight top headings spans 3 columns, covering one weight, hours and rate
            // group.
            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DayOne.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DayTwo.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DayThree.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DayFour.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DayFive.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DaySix.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            topRow.Cells.Add(new TableCell(new Paragraph(new Run(DaySeven.ToShortDateString()))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            // The eighth heading covers the week-total group that BuildPickerRow writes last.
            topRow.Cells.Add(new TableCell(new Paragraph(new Run("Week"))
            {
                TextAlignment = TextAlignment.Center
            })
            {
                ColumnSpan = 3,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            // The bold unit row sits under the date headings. It labels the picker column and then
            // each of the 8 groups.
            TableRow tableRow = new TableRow() {FontWeight = FontWeights.Bold};
            detailGroup.Rows.Add(tableRow);
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run("Picker"))
            {
                TextAlignment = TextAlignment.Left
            })
            {
                ColumnSpan = 4,
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });

            for (int i = 0; i < 8; i++)
            {
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(FarmConfiguration.WeightUnit.ToString()))
                {
                    TextAlignment = TextAlignment.Center
                })
                {
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    BorderBrush = Brushes.SlateGray
                });
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run("hrs"))
                {
                    TextAlignment = TextAlignment.Center
                })
                {
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    BorderBrush = Brushes.SlateGray
                });
                // Produces the unit followed by "/hr", such as "kg/hr" when the unit's ToString is
                // "kg".
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}/hr", FarmConfiguration.WeightUnit)))
                {
                    TextAlignment = TextAlignment.Center
                })
                {
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    BorderBrush = Brushes.SlateGray
                });
            }

            // Adds one row per picker, in the order the list holds them.
            foreach (var detail in pickers)
            {
                detailGroup.Rows.Add(BuildPickerRow(detail));
            }
        }

        /// <summary>
        /// Builds the picker row.
        /// </summary>
        /// <param name="detail">The detail.</param>
        /// <returns></returns>
        private TableRow BuildPickerRow(ValreTra.FarmManager.Picking.Entities.PickingRateWeek detail)
        {
            TableRow tableRow = new TableRow();

            // The picker's sticker and name are separated by two spaces, and together they span
            // the 4 picker columns.
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}  {1}", detail.PickerSticker, detail.PickerName)))
            {
                TextAlignment = TextAlignment.Left
            })
            {
                ColumnSpan = 4
            });

            // Indexes 0 to 6 are written in the same order as the DayOne to DaySeven headings,
            // three cells each.
            for (int i = 0; i < 7; i++)
            {
                // Weights are printed without decimals, and rates with one decimal place.
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail[i].Weight.ToString("0")))
                {
                    TextAlignment = TextAlignment.Center
                }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail[i].Time.TimespanToString(true)))
                {
                    TextAlignment = TextAlignment.Center
                }));
                tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail[i].WeightPerHour.ToString("0.0")))
                {
                    TextAlignment = TextAlignment.Center,
                    FontWeight = FontWeights.Medium
                }));
            }

            // The last three cells fill the "Week" group from WeekTotal, which makes 4 + 7×3 + 3 =
            // 28 columns.
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail.WeekTotal.Weight.ToString("0")))
            {
                TextAlignment = TextAlignment.Center
            }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail.WeekTotal.Time.TimespanToString(true)))
            {
                TextAlignment = TextAlignment.Center
            }));
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(detail.WeekTotal.WeightPerHour.ToString("0.0")))
            {
                TextAlignment = TextAlignment.Center,
                FontWeight = FontWeights.Medium
            }));

            return tableRow;
        }

        /// <summary>
        /// Builds the header.
        /// </summary>
        /// <param name="doc">The doc.</param>
        private void BuildHeader(FlowDocument doc)
        {
            // The title table has two columns, but only the first one receives a cell.
            Table table = new Table();
            doc.Blocks.Add(table);
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());

            TableRowGroup group = new TableRowGroup();
            table.RowGroups.Add(group);

            TableRow tableRow = new TableRow();
            group.Rows.Add(tableRow);
            // The title uses the long date form of Date, the first day of the reported week.
            tableRow.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("Weekly Picking Rate {0}",Date.ToLongDateString()))){FontSize = 18.0})
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.SlateGray
            });
        }
    }



    /// <summary>
    /// Picking rate week views
    /// </summary>
    public class PickingRatePerWeekView
    {
        public string Name { get; set; }
    }
}
