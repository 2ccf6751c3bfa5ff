/*
 * Turns sync event objects into localized status strings from Locale text keys.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public static class SyncMessage
    {
        public static string Get(SyncEnd e)
        {
            // The direction text (SYNC_UP for uploads, empty otherwise) and the short end time are
            // the first and second format arguments.
            var result = string.Format(Locale.Current.GetText("SYNC_END_TIME"), (e.Direction == SyncDirection.Up ? Locale.Current.GetText("SYNC_UP") : string.Empty), e.EndTime.ToShortTimeString());
            // Seconds are rounded by Convert.ToInt32, so a 0.4 s sync gives 0 and gets no
            // time-taken suffix, while 1.6 s shows 2.
            if (Convert.ToInt32(e.TimeTaken.TotalSeconds) > 0)
            {
                result += string.Format(Locale.Current.GetText("SYNC_END_TIME_TAKEN"), Convert.ToInt32(e.TimeTaken.TotalSeconds));
            }

            return result;
        }

        public static string Get(SyncError e)
        {
            // Only a NetworkException with NotReachable status gets the not-connected text;
            // anything else gets the general error text.
            var ex = e.Exception as ValreTra.FarmManager.Net.NetworkException;
            if (ex != null)
            {
                if (ex.Status == ValreTra.FarmManager.Net.NetworkStatus.NotReachable)
                    return string.Format(Locale.Current.GetText("SYNC_NOT_CONNECTED"), e.EndTime.ToShortTimeString());
            }

            return string.Format(Locale.Current.GetText("SYNC_ERROR"), e.EndTime.ToShortTimeString());
        }

        public static string Get(SyncStart e)
        {
            return Locale.Current.GetText("SYNC_START");
        }

        public static string Get(SyncProgress e)
        {
            // A null direction, as in the first progress report, gives SYNC_PROGRESS.
            if (e.SyncDirection == SyncDirection.Up)
                return Locale.Current.GetText("SYNC_UPLOADING");
            if (e.SyncDirection == SyncDirection.Down)
                return Locale.Current.GetText("SYNC_DOWNLOADING");

            return Locale.Current.GetText("SYNC_PROGRESS");
        }
    }
}
