/*
 * Watches for network changes and, after a five-second delay, reports whether the network is
 * available and whether the URL's host answers a ping. Start and Stop attach and detach handlers
 * on the static NetworkChange events. Each event re-arms one shared timer, and its callback hands
 * the check to a pool task that raises ConnectedChange with the result.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace ValreTra.FarmManager.Net
{
    public sealed class ConnectionMonitor : IDisposable
    {
        private readonly Timer timer;
        private readonly Ping ping;
        private readonly TimeSpan timeout = TimeSpan.FromSeconds(5);

        public Uri Uri { get; }

        public ConnectionMonitor(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            Uri = new Uri(url);
            ping = new Ping();
            // A timer created with only a callback stays idle until a network event sets its due
            // time.
            timer = new Timer(RaiseChangedEvent);
        }

        public void Start()
        {
            NetworkChange.NetworkAvailabilityChanged += HandleNetworkAvailabilityChange;
            NetworkChange.NetworkAddressChanged += HandleNetworkAddressChanged;
        }

        public void Stop()
        {
            NetworkChange.NetworkAvailabilityChanged -= HandleNetworkAvailabilityChange;
            NetworkChange.NetworkAddressChanged -= HandleNetworkAddressChanged;
        }

        private void RaiseChangedEvent(object state)
        {
            //Hop to a worker thread, this to allow the dash-board to continue
            Task.Factory.StartNew(WorkerProcess);
        }

        private void WorkerProcess()
        {
            var connected = NetworkInterface.GetIsNetworkAvailable();

            if (connected)
            {
                // The ping is tried only when some interface is up; otherwise the event reports
                // false at once.
                connected &= CheckCanReachUrl();
            }

            ConnectedChange?.Invoke(
              this,
             new NetworkConnectedEventArgs(connected));
        }

        private bool CheckCanReachUrl()
        {
            try
            {
                var reply = ping.Send(Uri.Host);
                // A ping that times out or fails, or one that throws (for example on a host that
                // cannot be resolved), counts as unreachable.
                return reply != null && reply.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        private void HandleNetworkAddressChanged(object sender, EventArgs e)
        {
            // A period of -1 ms makes the timer fire once. Re-arming on every event restarts the
            // five-second wait, so a burst of changes leads to a single check five seconds after
            // the last one.
            timer.Change(timeout, TimeSpan.FromMilliseconds(-1));
        }

        private void HandleNetworkAvailabilityChange(object sender, NetworkAvailabilityEventArgs e)
        {
            timer.Change(timeout, TimeSpan.FromMilliseconds(-1));
        }

        /// <summary>
        /// Raised from a thread-pool task rather than the thread that called Start, so handlers
        /// that touch the UI must marshal back to it.
        /// </summary>
        public event EventHandler<NetworkConnectedEventArgs> ConnectedChange;

        public void Dispose()
        {
            ping.Dispose();
            Stop();
            timer.Dispose();
        }
    }

    public class NetworkConnectedEventArgs : EventArgs
    {
        public NetworkConnectedEventArgs(bool connected)
        {
            IsConnected = connected;
        }

        public bool IsConnected { get; private set; }
    }
}
