/*
 * Exposes farm data with a loaded flag, plus Load and Update operations.
 */
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
    public interface IFarmService
    {
        FarmData Farm { get; }
        bool IsLoaded { get; }
        void Load();
        void Update(FarmData farm);
    }
}
