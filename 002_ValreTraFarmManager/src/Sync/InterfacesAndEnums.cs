/*
 * Enums shared by the sync code: change kind, direction, inclusion level, status and priority.
 */
namespace ValreTra.FarmManager.Sync
{
    public enum ChangeType
    {
        Insert,
        Update,
        Delete
    }    

    public enum SyncDirection
    {
        Both,
        Up,
        Down
    }

    public enum IncludeTransaction
    {
        No,
        Yes,
        Full
    }

    public enum SyncingStatus
    {
        Idle,
        Syncing,
        Complete,
        Failed
    }

    /// <summary>
    /// Lower numbers mean higher priority, from High at 1 to Low at 3.
    /// </summary>
    public enum ChangePriority
    {
        High = 1, 
        Normal = 2, 
        Low = 3
    }
}
