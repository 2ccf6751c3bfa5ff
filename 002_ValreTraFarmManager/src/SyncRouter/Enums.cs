/*
 * Direction and anchor-kind enums for the router, kept separate from Sync.SyncDirection.
 */
using ValreTra.FarmManager.SyncRouter;
namespace ValreTra.FarmManager.SyncRouter
{
    public enum SyncDirection { Both, Up, Down }
    public enum AnchorType { Server, Client }
}
