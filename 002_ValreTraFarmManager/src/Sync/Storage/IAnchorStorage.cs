/*
 * Loads the saved Anchors and saves client and server anchors separately.
 */
namespace ValreTra.FarmManager.Sync.Storage
{
    public interface IAnchorStorage
    {
        Anchors Load();
        void SaveClientAnchor(Anchor anchor);
        void SaveServerAnchor(Anchor anchor);
    }
}
