/*
 * Wraps a StockTransactionTotal for display, exposing whether it has transactions, a record label
 * and a DataMatrix that describes the table. The matrix is built on its first read and then
 * cached. Its rows are the total's Display list, and its columns come from the total's flags and
 * product totals. Setting StockTransactionTotal afterwards leaves the cached matrix as it was.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    public class StockTransactionTotalWrapper
    {
        public Entities.StockTransactionTotal StockTransactionTotal { get; set; }
        public bool HasTransactions
        {
            // Reads the wrapped total directly, so StockTransactionTotal must be set before either
            // flag is read.
            get { return StockTransactionTotal.Display.Count > 0; }
        }

        public bool HasNoTransactions { get { return !HasTransactions; } }

        private DataMatrix matrix;
        public DataMatrix Matrix
        {
            get
            {
                if (matrix == null)
                {
                    BuildMatrix();
                }
                return matrix;
            }
        }

        void BuildMatrix()
        {
            var m = new DataMatrix();
            m.Rows = StockTransactionTotal.Display;
            m.Columns = new List<MatrixColumn>();
            var nameColumn = new MatrixColumn
            {
                Name = "Name",
                Path = "Name"
            };
            // Columns go in a fixed order: Reference if the total has references, Date in short
            // date format, Graded if graded, Weight with one decimal, then one column per product.
            if (StockTransactionTotal.HasReference)
            {
                nameColumn = new MatrixColumn
                {
                    Name = "Reference",
                    Path = "Reference"
                };
                m.Columns.Add(nameColumn);
            }
            nameColumn = new MatrixColumn
            {
                Name = "Date",
                Path = "Date",
                StringFormat = "d"
            };
            m.Columns.Add(nameColumn);

            if (StockTransactionTotal.IsGraded)
            {
                nameColumn = new MatrixColumn
                {
                    Name = "Graded",
                    Path = "IsGraded"
                };
                m.Columns.Add(nameColumn);
            }

            nameColumn = new MatrixColumn
            {
                Name = "Weight",
                Path = "Weight",
                StringFormat = "0.0"
            };
            m.Columns.Add(nameColumn);

            foreach (var productTotal in StockTransactionTotal.ProductTotals)
            {
                nameColumn = new MatrixColumn
                {
                    Name = productTotal.ProductName
                };
                // The header is the product name, plus the code when the code is not blank, so
                // Carrots with code C1 gives "Carrots C1". Each product column binds by the string
                // form of the product Guid.
                if (!string.IsNullOrWhiteSpace(productTotal.ProductCode))
                {
                    nameColumn.Name += " " + productTotal.ProductCode;
                }
                nameColumn.Path = productTotal.ProductGuid.ToString();
                m.Columns.Add(nameColumn);
            }

            matrix = m;
        }

        public int Count { get; set; }

        public string RecordCount
        {
            // A Count of 3 gives "No. 3".
            get { return "No. " + Count; }
        }
    }
}
