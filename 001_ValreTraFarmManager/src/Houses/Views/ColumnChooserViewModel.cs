using System;
using System.Collections.Generic;
using ValreTra.FarmManager.UI;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Modal list of a grid's columns, each with a tick for its visibility. It shows itself when
    /// built, and Done closes it and hands the columns back, so the caller can save the hidden ones.
    /// </summary>
    public class ColumnChooserViewModel : ModalViewModelBase
    {
        private readonly Action<List<GridViewDataColumn>> columnsChosen;

        public ColumnChooserViewModel(List<GridViewDataColumn> columns, Action<List<GridViewDataColumn>> columnsChosen)
        {
            if (columns == null)
                throw new ArgumentNullException("columns");
            if (columnsChosen == null)
                throw new ArgumentNullException("columnsChosen");

            Columns = columns;
            this.columnsChosen = columnsChosen;
            // Only Done closes the chooser, so the callers' callback always runs.
            CloseButton = false;

            Show();
        }

        public override string Title => "Columns";

        public List<GridViewDataColumn> Columns { get; private set; }

        public override void Show()
        {
            base.Show();
            shell.ShowInModal(this, true);
        }

        public void Done()
        {
            shell.CloseModalView(true);
            columnsChosen(Columns);
        }
    }
}
