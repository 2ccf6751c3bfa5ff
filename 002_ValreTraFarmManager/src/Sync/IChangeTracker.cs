/*
 * Contract for recording one Change, implemented by ChangeTracker.
 */
namespace ValreTra.FarmManager.Sync
{
    public interface IChangeTracker
    {
        void Track(Change change);
    }
}
