/*
 * Status of one stream: live time, lost-frame rate and realtime bitrate, all strings, with its id
 * and name.
 */
namespace RENTEVIA.Abstract
{
    public interface IMultiPushStreamStatus
    {
        string LiveTime { get; set; }
        string LostFrameRate { get; set; }
        string RealtimeBitrate { get; set; }
        string StreamId { get; set; }
        string StreamName { get; set; }
    }

}
