/*
 * Prints a picking-rate report. Build writes a title and a table whose set of columns follows the
 * PickingRateSettings flags, then BuildHeader and BuildRow fill it with one row per record, taken
 * in the collection view's current order. The header and each row must add their cells in the same
 * order and with the same spans that Build uses when adding TableColumns, so a change to any flag
 * has to be made in all three methods together. PickingRateSettings is a bindable set of display
 * flags that keeps ShowValuePerArea equal to ShowValue and ShowArea whenever either changes, and
 * keeps ShowValue off while CanShowValue is false.
 */
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Printing;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;

namespace ValreTra.FarmManager.Picking
{
	internal static class PickingRatePrinter
	{
		public static FlowDocument Build(ICollectionView records, DateTime fromDate, DateTime toDate, PickingRateSettings settings)
		{
			var document = new FlowDocument();
			document.FontSize = 11;
			var paragraph = new Paragraph();
			paragraph.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + " Picking Rate {0} - {1}",
				fromDate.ToShortDateString(),
				toDate.ToShortDateString())));
			document.Blocks.Add(paragraph);
			var table = new Table();
			document.Blocks.Add(table);
			table.CellSpacing = 0;
			// Columns per flag: team 1, picker 3 (its cell spans 3), time 1, weight and weight per
			// hour 2, area and weight per m² 2, value per area 1, value and value per hour 2; with
			// every flag on that is 12, matching the spans of the 10 header cells.
			if (settings.ShowTeam)
			{
				table.Columns.Add(new TableColumn());
			}
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			if (settings.ShowTime)
			{
				table.Columns.Add(new TableColumn());
			}
			
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			if (settings.ShowArea)
			{
				table.Columns.Add(new TableColumn());
				table.Columns.Add(new TableColumn());
			}
			if (settings.ShowValuePerArea)
			{
				table.Columns.Add(new TableColumn());
			}
			if (settings.ShowValue)
			{
				table.Columns.Add(new TableColumn());
				table.Columns.Add(new TableColumn());
			}
			var group = new TableRowGroup();
			table.RowGroups.Add(group);
			group.Rows.Add(BuildHeader(settings));
			// A foreach with an explicit PickingRate type casts each item, so a record of any
			// other type throws InvalidCastException.
			foreach(PickingRate pr in records)
			{
				group.Rows.Add(BuildRow(pr, settings));
			}
			return document;
		}

		/// <summary>
		/// Builds one data row whose cell order must mirror BuildHeader: team, picker, time, area,
		/// weight, value, weight per hour, weight per m², value per hour, value per m².
		/// </summary>
		private static TableRow BuildRow(PickingRate pr, PickingRateSettings settings)
		{
			var row = new TableRow();
			row.FontWeight = FontWeights.Bold;

			// With a team column, the team takes the first-column border and the picker spans 3
			// columns; without it, the picker becomes the first cell, left aligned, with the
			// first-column header border.
			if (settings.ShowTeam)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Team))) { FontWeight = FontWeights.Bold }.ApplyFirstColumnBorder());
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Picker))) { FontWeight = FontWeights.Bold, ColumnSpan = 3 }.ApplyBorder());
			}
			else
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Picker))) { FontWeight = FontWeights.Bold, ColumnSpan = 3, TextAlignment = System.Windows.TextAlignment.Left }.ApplyFirstColumnHeaderBorder());
			}
			if (settings.ShowTime)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Time.TimespanToString(false)))).ApplyBorder());
			}
			if (settings.ShowArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Area.ToString("0.#")))).ApplyBorder());
			}
			row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Weight.ToWeightString()))).ApplyBorder());
			
			if (settings.ShowValue)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.Value.ToPrintCurrencyString()))).ApplyBorder());
			}

			var weightPerHour = new Paragraph(new Run(pr.WeightPerHour.ToWeightString()));
			// A target of 0 or less means no target, so nothing is marked; otherwise a rate under
			// target prints red, for example a target of 20 and an actual rate of 18.
			if (pr.TargetWeightPerHour > 0 && pr.WeightPerHour < pr.TargetWeightPerHour)
			{
				weightPerHour.Foreground = System.Windows.Media.Brushes.Red;
			}
			row.Cells.Add(new TableCell(weightPerHour).ApplyBorder());

			if (settings.ShowArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.WeightPerMeter.ToWeightString()))).ApplyBorder());
			}

			if (settings.ShowValue)
			{
				var valuePerHour = new Paragraph(new Run(pr.ValuePerHour.ToPrintCurrencyString()));
				// Same rule as for weight per hour: only a positive target can mark the value rate
				// red.
				if (pr.TargetValuePerHour > 0 && pr.ValuePerHour < pr.TargetValuePerHour)
				{
					valuePerHour.Foreground = System.Windows.Media.Brushes.Red;
				}
				row.Cells.Add(new TableCell(valuePerHour).ApplyBorder());
			}
			if (settings.ShowValuePerArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(pr.ValuePerMeter.ToWeightString()))).ApplyBorder());
			}
			
			return row;
		}

		/// <summary>
		/// Header labels come from the configured weight unit and currency text, so the /hr and /m²
		/// headers read as rates per unit, such as a weight unit followed by /hr.
		/// </summary>
		private static TableRow BuildHeader(PickingRateSettings settings)
		{
			var row = new TableRow();
			row.FontWeight = FontWeights.Bold;

			if (settings.ShowTeam)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run("Team"))).ApplyFirstColumnHeaderBorder());
				row.Cells.Add(new TableCell(new Paragraph(new Run("Picker"))) { ColumnSpan = 3 }.ApplyHeaderBorder());
			}
			else
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run("Picker"))) { ColumnSpan = 3 }.ApplyFirstColumnHeaderBorder());
			}

			if (settings.ShowTime)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run("Time"))).ApplyHeaderBorder());
			}
			if (settings.ShowArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run("Area m²"))).ApplyHeaderBorder());
			}

			row.Cells.Add(new TableCell(new Paragraph(new Run(FarmConfiguration.WeightUnit.ToString()))).ApplyHeaderBorder());
			
			if (settings.ShowValue)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(FarmConfiguration.Currency.ToCurrencyString()))).ApplyHeaderBorder());
			}
			
			
			row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}/hr", FarmConfiguration.WeightUnit)))).ApplyHeaderBorder());
			if (settings.ShowArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}/m²", FarmConfiguration.WeightUnit)))).ApplyHeaderBorder());
			}
			if (settings.ShowValue)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}/hr", FarmConfiguration.Currency.ToCurrencyString())))).ApplyHeaderBorder());
			}
			if (settings.ShowValuePerArea)
			{
				row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}/m²", FarmConfiguration.Currency.ToCurrencyString())))).ApplyHeaderBorder());
			}




			return row;
		}
	}

	/// <summary>
	/// Every field starts true except show8Weeks. Most setters raise PropertyChanged on every
	/// assignment even when the value is unchanged, while CanShowValue raises it only on a real
	/// change.
	/// </summary>
	public class PickingRateSettings : INotifyPropertyChanged
	{
		private bool showTeam = true;
		private bool canShowValue = true;
		private bool showArea = true;
		private bool showValue = true;
		private bool showWeight = true;
		private bool showTime = true;
		private bool showValuePerHour = true;
		private bool showWeightPerHour = true;
		private bool showValuePerArea = true;
		private bool showWeightPerArea = true;
		private bool show8Weeks = false;

		public bool ShowTeam
		{
			get { return showTeam; }
			set
			{
				showTeam = value;
				DoPropertyChanged("ShowTeam");
			}
		}

		public bool ShowArea
		{
			get { return showArea; }
			set
			{
				showArea = value;
				DoPropertyChanged("ShowArea");
				// Recomputing after the notification keeps ShowValuePerArea true only when both
				// value and area are shown; a direct set of ShowValuePerArea holds only until
				// either of those flags changes again.
				ShowValuePerArea = showValue && showArea;
			}
		}

		public bool ShowValue
		{
			get { return showValue; }
			set
			{
				// While CanShowValue is false, any attempt to turn value on stores false, yet the
				// notification and the update of the derived ShowValuePerArea still run.
				if (CanShowValue)
				{
					showValue = value;
				} else
				{
					showValue = false;
				}
				
				DoPropertyChanged("ShowValue");
				ShowValuePerArea = showValue && showArea;
			}
		}

		public bool CanShowValue
		{
			get { return canShowValue; }
			set
			{
				if (value != canShowValue)
				{
					canShowValue = value;
					DoPropertyChanged("CanShowValue");
				}
				// This check runs even when the flag did not change, so setting an already false
				// CanShowValue still turns ShowValue off; making it true again does not turn
				// ShowValue back on.
				if (!canShowValue && ShowValue)
				{
					ShowValue = false;
				}
			}
		}

		public bool ShowWeight
		{
			get { return showWeight; }
			set
			{
				showWeight = value;
				DoPropertyChanged("ShowWeight");
			}
		}

		public bool ShowTime
		{
			get { return showTime; }
			set
			{
				showTime = value;
				DoPropertyChanged("ShowTime");
			}
		}

		public bool ShowValuePerHour
		{
			get { return showValuePerHour; }
			set
			{
				showValuePerHour = value;
				DoPropertyChanged("ShowValuePerHour");
			}
		}

		public bool ShowWeightPerHour
		{
			get { return showWeightPerHour; }
			set
			{
				showWeightPerHour = value;
				DoPropertyChanged("ShowWeightPerHour");
			}
		}

		public bool ShowValuePerArea
		{
			get { return showValuePerArea; }
			set
			{
				showValuePerArea = value;
				DoPropertyChanged("ShowValuePerArea");
			}
		}

		public bool ShowWeightPerArea
		{
			get { return showWeightPerArea; }
			set
			{
				showWeightPerArea = value;
				DoPropertyChanged("ShowWeightPerArea");
			}
		}

		public bool Show8Weeks
		{
			get { return show8Weeks; }
			set
			{
				show8Weeks = value;
				DoPropertyChanged("Show8Weeks");
			}
		}




		public event PropertyChangedEventHandler PropertyChanged;

		private void DoPropertyChanged(string property)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null dereference.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(property));
			}
		}
	}
}
