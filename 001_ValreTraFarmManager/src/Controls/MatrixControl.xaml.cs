/*
 * DataMatrix holds column definitions and row objects, and enumerating it yields the rows, so it
 * can serve directly as an items source. Each MatrixColumn gives a header name, a binding path
 * into a row and an optional format string, which the converter turns into Telerik grid columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Controls
{
    public class DataMatrix : IEnumerable
    {
        public List<MatrixColumn> Columns { get; set; }
        public List<object> Rows { get; set; }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates a copy of Rows taken at this call, so later changes to the list don't
            // affect a running enumeration.
            return new GenericEnumerator(this.Rows.ToArray());
        }
    }

    public class MatrixColumn
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string StringFormat { get; set; }
    }

    /// <summary>
    /// A matrix's grid columns, for RadGridViewHelper.ColumnsCollection: one per matrix column,
    /// headed by its name and bound to its path with its format.
    /// </summary>
    public class MatrixColumnsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-matrix value or null Columns yields null rather than an empty list.
            return (value as DataMatrix)?.Columns?.Select(c => new GridViewDataColumn
            {
                Header = c.Name,
                DataMemberBinding = new Binding(c.Path) { StringFormat = c.StringFormat }
            }).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
