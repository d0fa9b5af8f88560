namespace Calabash.DanmuMessage.Messages
{
    /// <summary>
    /// A request the danmu session sends.
    /// </summary>
    interface IReqMessage : Calabash.Protocol.IReqMessage
    {
    }

    /// <summary>
    /// A response the danmu session raises.
    /// </summary>
    interface IRespMessage : Calabash.Protocol.IRespMessage
    {
    }
}
