/*
 * A response message that holds the same five string fields as IMultiPushStream, but under Rtmp-
 * and Stream-prefixed names.
 */
using Calabash.Protocol;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushStreamMessage : IMultiPushMessage, IRespMessage
    {
        string RtmpKey { get; set; }

        string RtmpPath { get; set; }

        string StreamDelay { get; set; }

        string StreamId { get; set; }

        string StreamName { get; set; }
    }

}
