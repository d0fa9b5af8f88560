/*
 * Lists the four states a danmu send can report.
 */
namespace Calabash.DanmuMessage.Messages
{
    enum DanmuSendResult
    {
        Send,
        Successed,
        Failed,
        Discarded
    }
}
