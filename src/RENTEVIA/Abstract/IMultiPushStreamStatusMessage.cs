/*
 * The response-message form of IMultiPushStreamStatus: the same five string properties under the
 * same names, plus the message and response contracts.
 */
using Calabash.Protocol;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushStreamStatusMessage : IMultiPushMessage, IRespMessage
    {
        string LiveTime { get; set; }

        string LostFrameRate { get; set; }

        string RealtimeBitrate { get; set; }

        string StreamId { get; set; }

        string StreamName { get; set; }
    }
}
