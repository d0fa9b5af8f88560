using Calabash.Common;
using RENTEVIA.Abstract;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The OBS multi-output plugin's link: connected while the plugin holds a "multipush"
    /// socket, closed when its last socket goes.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ObsServiceProvider : IObsServiceProvider
    {
        private readonly ManualResetEventSlim connected = new ManualResetEventSlim(false);

        public ObsServiceProvider(IMultiPushDispactcher multiPushDispactcher)
        {
            multiPushDispactcher.OnObsStatusChanged += OnObsStatusChanged;
        }

        private void OnObsStatusChanged(object sender, bool e)
        {
            ObsStatus = e ? MultiPushObsStatus.Connected : MultiPushObsStatus.Closed;
            if (e)
            {
                connected.Set();
            }
            else
            {
                connected.Reset();
            }
            ObsStatusChanged?.Invoke(this, ObsStatus);
        }

        public MultiPushObsStatus ObsStatus { get; private set; }

        public event EventHandler<MultiPushObsStatus> ObsStatusChanged;

        /// <summary>
        /// Waits up to ten seconds for the plugin to connect.
        /// </summary>
        public Task<bool> TryConnectedObs()
        {
            return Task.Run(() => connected.Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
