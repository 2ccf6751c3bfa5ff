/*
 * Event data for a finished sync: the time taken, the end time and the direction, which
 * SyncMessage turns into the end message.
 */
using System;
namespace ValreTra.FarmManager.Sync
{
    public class SyncEnd
    {
        public SyncEnd(TimeSpan time, DateTime endTime, SyncDirection direction)
        {
            this.TimeTaken = time;
            this.EndTime = endTime;
            this.Direction = direction;
        }

        public TimeSpan TimeTaken { get; private set; }

        public DateTime EndTime { get; private set; }

        public SyncDirection Direction { get; private set; }
    }

}
