namespace Calabash.Protocol
{
    /// <summary>
    /// Any protocol message.
    /// </summary>
    public interface IMessage
    {
    }

    /// <summary>
    /// A request message.
    /// </summary>
    public interface IReqMessage : IMessage
    {
    }

    /// <summary>
    /// A response message.
    /// </summary>
    public interface IRespMessage : IMessage
    {
    }

    /// <summary>
    /// A request on the common channel.
    /// </summary>
    public interface ICommonReqMessage : IMessage
    {
    }

    /// <summary>
    /// A response on the common channel.
    /// </summary>
    public interface ICommonRespMessage : IMessage
    {
    }
}
