using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Printing
{
    /// <summary>
    /// Borders and rows for the tables of printed documents. Tables have no cell spacing, so each cell draws its right
    /// and bottom lines, the first column adds the left line and the header row adds the top line.
    /// </summary>
    public static class PrintingExtensions
    {
        /// <summary>
        /// Width of the table lines.
        /// </summary>
        private const double Line = 0.5;

        private static readonly Brush LineBrush = Brushes.Black;

        /// <summary>
        /// A data cell: right and bottom lines.
        /// </summary>
        public static TableCell ApplyBorder(this TableCell cell)
        {
            return cell.ApplyBorder(0, 0, Line, Line);
        }

        /// <summary>
        /// Lines of the given widths: left, top, right, bottom.
        /// </summary>
        public static TableCell ApplyBorder(this TableCell cell, double left, double top, double right, double bottom)
        {
            cell.BorderBrush = LineBrush;
            cell.BorderThickness = new Thickness(left, top, right, bottom);
            return cell;
        }

        /// <summary>
        /// A header cell: top, right and bottom lines.
        /// </summary>
        public static TableCell ApplyHeaderBorder(this TableCell cell)
        {
            return cell.ApplyBorder(0, Line, Line, Line);
        }

        /// <summary>
        /// The first header cell of a row: lines on all four sides.
        /// </summary>
        public static TableCell ApplyFirstColumnHeaderBorder(this TableCell cell)
        {
            return cell.ApplyBorder(Line, Line, Line, Line);
        }

        /// <summary>
        /// The first data cell of a row: left, right and bottom lines.
        /// </summary>
        public static TableCell ApplyFirstColumnBorder(this TableCell cell)
        {
            return cell.ApplyBorder(Line, 0, Line, Line);
        }

        /// <summary>
        /// Right and bottom lines, as a data cell.
        /// </summary>
        public static TableCell ApplyRightBottomBorder(this TableCell cell)
        {
            return cell.ApplyBorder(0, 0, Line, Line);
        }

        public static TableCell ApplyBottomBorder(this TableCell cell)
        {
            return cell.ApplyBorder(0, 0, 0, Line);
        }

        public static TableCell ApplyLeftOnlyBorder(this TableCell cell)
        {
            return cell.ApplyBorder(Line, 0, 0, 0);
        }

        public static TableCell ApplyRightOnlyBorder(this TableCell cell)
        {
            return cell.ApplyBorder(0, 0, Line, 0);
        }

        /// <summary>
        /// A table row of the item's values, one cell per visible column, read through the column's binding path and
        /// shown with its StringFormat. The first cell spans columnOffset table columns and is passed to
        /// firstCellModifyer; every other cell is passed to lastCellModifyer. The item may be a dictionary keyed by the
        /// binding path (as dynamic rows are) or an object with those properties.
        /// </summary>
        public static TableRow BuildRow(this object item, IEnumerable<GridViewDataColumn> columns, int columnOffset, Action<TableCell> firstCellModifyer = null, Action<TableCell> lastCellModifyer = null)
        {
            var row = new TableRow();
            var first = true;
            foreach (var column in columns)
            {
                if (!column.IsVisible)
                {
                    continue;
                }

                var binding = column.DataMemberBinding;
                var value = binding == null ? null : binding.Path == null ? item : GetValue(item, binding.Path.Path);
                var cell = new TableCell(new Paragraph(new Run(FormatValue(value, binding?.StringFormat))))
                {
                    TextAlignment = column.TextAlignment
                };

                if (first)
                {
                    cell.ColumnSpan = Math.Max(1, columnOffset);
                    firstCellModifyer?.Invoke(cell);
                }
                else
                {
                    lastCellModifyer?.Invoke(cell);
                }

                row.Cells.Add(cell);
                first = false;
            }

            return row;
        }

        /// <summary>
        /// The value at a binding path such as "Name", "Picker.Name" or "[Key]": dictionary entries by key, other
        /// objects by property. A missing entry or property gives null.
        /// </summary>
        private static object GetValue(object item, string path)
        {
            var value = item;
            if (string.IsNullOrEmpty(path) || path == ".")
            {
                return value;
            }

            foreach (var part in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }

                var name = part.Trim('[', ']');
                if (value is IDictionary<string, object> dictionary)
                {
                    dictionary.TryGetValue(name, out value);
                }
                else if (value is IDictionary plainDictionary)
                {
                    value = plainDictionary.Contains(name) ? plainDictionary[name] : null;
                }
                else
                {
                    var property = value.GetType().GetProperty(name);
                    value = property?.GetValue(value, null);
                }
            }

            return value;
        }

        /// <summary>
        /// As a binding shows it: a StringFormat with braces is a composite format ("{0:N1}"), one without is the
        /// value's own format ("N1"). Null shows as empty.
        /// </summary>
        private static string FormatValue(object value, string stringFormat)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(stringFormat))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }

            if (stringFormat.Contains("{"))
            {
                return string.Format(CultureInfo.CurrentCulture, stringFormat, value);
            }

            return value is IFormattable formattable
                ? formattable.ToString(stringFormat, CultureInfo.CurrentCulture)
                : value.ToString();
        }
    }
}
