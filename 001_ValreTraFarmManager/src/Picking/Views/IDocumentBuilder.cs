/*
 * Builds one FlowDocument from a sequence of records of type T.
 */
namespace ValreTra.FarmManager.Picking.Views
{
    using System.Collections.Generic;
    using System.Windows.Documents;

    internal interface IDocumentBuilder<T>
    {
        FlowDocument BuildDocument(IEnumerable<T> records);
    }
}
