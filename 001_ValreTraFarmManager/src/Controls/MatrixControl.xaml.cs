using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Controls
{
    public class DataMatrix : IEnumerable
    {
        public List<MatrixColumn> Columns { get; set; }
        public List<object> Rows { get; set; }

        /// <summary>
        /// This enumerates a copy of Rows, so changes made during enumeration are not seen. Rows
        /// must not be null here.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GenericEnumerator(this.Rows.ToArray());
        }
    }

    public class MatrixColumn
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string StringFormat { get; set; }
    }
}
