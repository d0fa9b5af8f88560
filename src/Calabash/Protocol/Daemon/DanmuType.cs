/*
 * Names the five daemon danmu kinds, numbered zero to four.
 */
namespace Calabash.Protocol.Daemon
{
    public enum DanmuType
    {
        Chat,
        JoinRoom,
        SendGift,
        Follow,
        Notice
    }
}
