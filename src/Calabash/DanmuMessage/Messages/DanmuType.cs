/*
 * Names the five kinds of danmu event: chat, join, gift, follow and notice.
 */
namespace Calabash.DanmuMessage.Messages
{
    enum DanmuType
    {
        Chat,
        JoinRoom,
        SendGift,
        Follow,
        Notice
    }
}
