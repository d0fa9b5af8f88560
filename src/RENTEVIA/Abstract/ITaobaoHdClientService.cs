/*
 * A Start/Stop lifecycle with a settable started flag; OpenHdClient returns a bool.
 */
namespace RENTEVIA.Abstract
{
    public interface ITaobaoHdClientService
    {
        bool IsServiceStarted { get; set; }

        void Start();

        bool OpenHdClient();

        void Stop();
    }
}
