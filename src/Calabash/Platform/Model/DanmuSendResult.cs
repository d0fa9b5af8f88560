/*
 * Public list of the four states a danmu send can report.
 */
namespace Calabash.Platform.Model
{
    public enum DanmuSendResult
    {
        Send,
        Successed,
        Failed,
        Discarded
    }
}
