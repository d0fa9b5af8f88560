/*
 * Exposes the OBS connection as a MultiPushObsStatus, raises ObsStatusChanged with the new value,
 * and returns a bool task from each connect attempt.
 */
using System.Threading.Tasks;

namespace RENTEVIA.Abstract
{
    public enum MultiPushObsStatus
    {
        Unknow = 0,
        Closed = 1,
        Connecting = 2,
        Connected = 3,
    }

    public interface IObsServiceProvider
    {
        Task<bool> TryConnectedObs();
        MultiPushObsStatus ObsStatus { get; }
        event System.EventHandler<MultiPushObsStatus> ObsStatusChanged;
    }
}
