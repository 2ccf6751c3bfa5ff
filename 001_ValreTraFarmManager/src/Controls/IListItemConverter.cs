/*
 * Converts list items in both directions between a master list and a target list.
 */
namespace ValreTra.FarmManager.Controls
{
    public interface IListItemConverter
    {
        object Convert(object masterListItem);

        object ConvertBack(object targetListItem);
    }
}
