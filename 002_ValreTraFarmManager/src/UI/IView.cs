/*
 * Base view contract: show, close directly or as a Task, refresh, and raise the DidShow and
 * DidClose events.
 */
using System;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.UI
{
    public interface IView
    {
        void Show();
        Task CloseAsync();
        void Close();
        void Refresh();
        event EventHandler DidShow;
        event EventHandler DidClose;
    }
}
