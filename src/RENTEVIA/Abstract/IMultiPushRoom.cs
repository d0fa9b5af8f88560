/*
 * Describes one push target: its stream settings, its stream status, its platform, and a settable
 * push status and remark.
 */
namespace RENTEVIA.Abstract
{
    public interface IMultiPushRoom
    {
        IMultiPushStream Stream { get; }
        IMultiPushStreamStatus StreamStatus { get; }
        MultiPushPlatForm PlatForm { get; }
        MultiPushStreamPushStatus Status { get; set; }
        string Remark { get; set; }
    }
}
