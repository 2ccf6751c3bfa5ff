/*
 * Queues delegates onto the WPF application's dispatcher at Normal priority and returns without
 * waiting for them to run. A null delegate, or no running Application, makes the call do nothing.
 */
using System;
using System.Windows;

namespace ValreTra.FarmManager.Infrastructure.Events
{
    public class DispatcherFacade : IDispatcherFacade
    {
        public void BeginInvoke(Delegate method, object arg)
        {
            if (method == null) { return; }
            if (Application.Current != null) { Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, method, arg); }
        }

        public void BeginInvoke(Delegate method)
        {
            if (method == null) { return; }
            if (Application.Current != null) { Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, method); }
        }
    }
}
