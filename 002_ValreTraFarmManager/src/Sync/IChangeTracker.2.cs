/*
 * Takes each Change that is passed to Track.
 */
namespace ValreTra.FarmManager.Sync
{
    public interface IChangeTracker
    {
        void Track(Change change);
    }
}
