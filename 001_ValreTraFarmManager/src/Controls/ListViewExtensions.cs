/*
 * An attached MatrixSource property turns a ListView into a table over a DataMatrix: setting it
 * makes the matrix the item source and rebuilds GridView columns from the matrix's column
 * definitions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValreTra.FarmManager.Controls
{
    public class ListViewExtensions
    {
        public static readonly DependencyProperty MatrixSourceProperty = 
            DependencyProperty.RegisterAttached("MatrixSource", typeof(DataMatrix), typeof(ListViewExtensions), new FrameworkPropertyMetadata(null, OnMatrixSourceChanged));

        public static DataMatrix GetMatrixSource(DependencyObject d)
        {
            return (DataMatrix)d.GetValue(MatrixSourceProperty);
        }

        public static void SetMatrixSource(DependencyObject d, DataMatrix value)
        {
            d.SetValue(MatrixSourceProperty, value);
        }

        private static void OnMatrixSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listview = d as ListView;
            var matrix = e.NewValue as DataMatrix;
            // hook the source
            listview.ItemsSource = matrix;

            // hook the view
            var gridView = listview.View as GridView;
            // An existing GridView is reused; any other view, or none, is replaced by a new
            // GridView.
            if (gridView == null)
            {
                gridView = new GridView();
                listview.View = gridView;
            }

            var itemPointer = 0;
            // Columns are cleared first so a new or null matrix never keeps the previous one's
            // columns; a matrix without columns leaves an empty grid.
            gridView.Columns.Clear();
            if (matrix?.Columns == null)
            {
                return;
            }

            // Each header is the column name; each cell binds Path on the row object, formatted by
            // StringFormat when set.
            foreach (var column in matrix.Columns)
            {
                // header                
                gridView.Columns.Add(
                    new GridViewColumn { 
                        Header = column.Name, 
                        DisplayMemberBinding = new Binding(column.Path) { StringFormat = column.StringFormat } 
                    }
                    );
                itemPointer++;
            }
        }
    }


}
