/*
 * Exposes the weight unit that a view option uses.
 */
namespace ValreTra.FarmManager.Houses.Views
{
    using ValreTra.FarmManager.Shell.Data;

    public interface IWeightViewOption
    {
        WeightUnit WeightUnit { get; }
    }
}
