/*
 * Cycle home filter view, set up from filter statistics.
 */
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface ICycleHomeFilterView : IView
    {
        void Setup(CycleFilterStats filterStats);
    }
}
