/*
 * Builds a printable landscape A4 FlowDocument of picked quantities from the visible grid columns
 * and the data rows. It holds a title line, a bold header row, one row per data item from the
 * BuildRow extension, and a footer. The footer appears only when a visible column carries
 * aggregate functions, and its sums and averages are computed here from the raw data. The first
 * column's header and footer cells span three table columns to line up with the columnOffset of 3
 * passed to BuildRow. In the picked-percentage view the rows alternate with a light gray
 * background.
 */
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Printing;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ValreTra.FarmManager.Picking
{
	internal class PickedQuantitiesPrinter
	{
		public static FlowDocument Build(IEnumerable<GridViewDataColumn> columns, IEnumerable data, DateTime fromDate, DateTime toDate, ViewOption viewOption)
		{
			var document = new FlowDocument();
			document.FontSize = 11;
			var paragraph = new Paragraph();
			// The farm name is joined into the format string before formatting, so {0} is the from
			// date, {1} the to date and {2} the view option name, which prints right after the
			// report title.
			paragraph.Inlines.Add(new Run(string.Format(FarmConfiguration.Name + " Picked Quantities {2}  {0} - {1}",
				fromDate.ToShortDateString(),
				toDate.ToShortDateString(),
				viewOption.Name)));
			document.Blocks.Add(paragraph);

			var table = new Table();
			table.CellSpacing = 0;

			var columnGroup = new TableRowGroup();
			table.RowGroups.Add(columnGroup);
			
			var headerRow = new TableRow();
			columnGroup.Rows.Add(headerRow);
			var first = true;
			var hasAggregates = false;
			foreach (var column in columns)
			{
				if (column.IsVisible)
				{
					table.Columns.Add(new TableColumn());
					// KeepTogether asks the layout not to split the header paragraph across pages.
					var headerCell = new TableCell(new Paragraph(new Run(column.Header.ToString()) { FontWeight = FontWeights.Bold }) { KeepTogether = true });
					if (first)
					{
						headerCell.ColumnSpan = 3;
						headerCell.ApplyFirstColumnHeaderBorder();
					}
					else
					{
						headerCell.ApplyHeaderBorder();
					}
					headerRow.Cells.Add(headerCell);
					first = false;
					// One visible column with any aggregate function is enough to produce the
					// footer row later.
					if (!hasAggregates && column.AggregateFunctions.Count > 0)
					{
						hasAggregates = true;
					}
				}
			}

			var isPickedPercentage = viewOption == PickedQuantitiesViewOptions.PickedPercentagePicker;
			var colorToggle = 0;
			var ligthGrayBrush = new SolidColorBrush(Colors.LightGray);

			Action<TableCell> lastCell = (cell) =>
			{
				cell.ApplyRightBottomBorder();
			};

			Action<TableCell> firstCell = (cell) =>
			{
				cell.ApplyFirstColumnBorder();
			};

			foreach (var o in data)
			{
				var row = o.BuildRow(columns, columnOffset: 3, lastCellModifyer: lastCell, firstCellModifyer: firstCell);
				// The toggle flips on every row: the first row sets it to 1, and the second is
				// shaded and resets it to 0, so the 2nd, 4th and 6th rows are gray, while other
				// views are never shaded.
				if(isPickedPercentage && colorToggle == 1)
				{
					row.Background = ligthGrayBrush;
					colorToggle = 0;
				} else if (isPickedPercentage)
				{
					colorToggle = 1;
				}
				columnGroup.Rows.Add(row);
			}

			var footerRow = new TableRow();

			if (hasAggregates)
			{
				first = true;
				foreach (var column in columns)
				{
					if (column.IsVisible)
					{
						var aggregateText = new StringBuilder();
						if (column.Footer != null)
						{
							aggregateText.AppendLine(column.Footer.ToString());
						}
						foreach (var aggregateFunction in column.AggregateFunctions)
						{
							// Only the listed sum function types are totalled here; any other
							// aggregate type adds no line to the footer cell.
							if (aggregateFunction is SumFunction || aggregateFunction is DoubleSumFunction || aggregateFunction is DecimalSumFunction || aggregateFunction is DynamicDecimalSumFunction)
							{
								var binding = column.DataMemberBinding.Path.Path;
								var amount = new decimal();
								// The data is enumerated again, each item is cast to a
								// string-keyed dictionary and looked up by the column's binding
								// path, and any value that fails to convert is skipped and adds
								// nothing to the total.
								foreach (IDictionary<string, object> item in data)
								{
									try
									{
										amount += Convert.ToDecimal(item[binding]);
									}
									catch
									{ }
								}
								aggregateText.AppendLine(string.Format(aggregateFunction.ResultFormatString, amount));
							}

							if (aggregateFunction is AverageFunction || aggregateFunction is DoubleAverageFunction || aggregateFunction is DecimalAverageFunction)
							{
								var binding = column.DataMemberBinding.Path.Path;
								var amount = new decimal();
								var count = 0;
								foreach (IDictionary<string, object> item in data)
								{
									// The count rises before the conversion, so failed values
									// still count: values 4, "x" and 8 give 12 / 3 = 4, and empty
									// data yields 0 rather than a division by zero.
									count++;
									try
									{
										amount += Convert.ToDecimal(item[binding]);
									}
									catch
									{ }
								}
								aggregateText.AppendLine(string.Format(aggregateFunction.ResultFormatString, count > 0 ? amount / count : 0m));
							}
						}
						var footerCell = new TableCell(new Paragraph(new Run(aggregateText.ToString())) { FontWeight = FontWeights.Bold });
						if (first)
						{
							footerCell.ApplyFirstColumnBorder();
							footerCell.ColumnSpan = 3;
						}
						else
						{
							footerCell.ApplyBorder();
						}
						footerRow.Cells.Add(footerCell);
						first = false;
					}
				}
				columnGroup.Rows.Add(footerRow);
			}
			document.Blocks.Add(table);
			document.Background = new SolidColorBrush(Colors.White);
			document.PagePadding = new System.Windows.Thickness(50);
			document.ColumnGap = 0;

			var settings = new PrinterSettings();

			foreach (PaperSize item in settings.PaperSizes)
			{
				// The width and height of the A4 paper size are swapped so the page lies
				// landscape; if the printer lists no A4 size, the document keeps its default page
				// size.
				if (item.Kind == PaperKind.A4)
				{
					document.PageWidth = item.Height;
					document.PageHeight = item.Width;
					break;
				}
			}
			

			document.PagePadding = new System.Windows.Thickness(50);
			document.ColumnGap = 0;

			// A single column as wide as the content area stops the table being split into
			// side-by-side columns; a page width W gives W - 0 - 50 - 50.
			document.ColumnWidth = document.PageWidth - document.ColumnGap - document.PagePadding.Left - document.PagePadding.Right;



			return document;
		}
	}
}
