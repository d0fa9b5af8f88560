/*
 * Declares the events a multi-push protocol receiver raises, one typed EventHandler per message
 * kind (code, stream, full, stream status, connect status), so a subscriber attaches only to the
 * messages it handles.
 */
using RENTEVIA.Abstract.Messages;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushProtocolReceiver
    {
        event System.EventHandler<MultiPushCodeMessage> OnCodeMessage;
        event System.EventHandler<MultiPushStreamMessage> OnStreamMessage;
        event System.EventHandler<MultiPushFullMessage> OnFullMessage;
        event System.EventHandler<MultiPushStreamStatusMessage> OnStreamStatusMessage;
        event System.EventHandler<MultiPushConnectStatusMessage> OnConnectStatusMessage;
    }

}
