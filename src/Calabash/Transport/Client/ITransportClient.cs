using System;
using Calabash.Protocol;

namespace Calabash.Transport.Client
{
    /// <summary>
    /// Message client constrained to one request and response family, plus a common message
    /// channel.
    /// </summary>
    interface ITransportClient<TRequest, TResponse>
        where TRequest : IReqMessage
        where TResponse : IRespMessage
    {
        /// <summary>
        /// 增加<see cref="IRespMessage"/>类型Handler
        /// </summary>
        /// <param name="action">Action回调</param>
        void AddHandler<T>(Action<T> action) where T : TResponse;

        /// <summary>
        /// 发送<see cref="IReqMessage"/>类型消息
        /// </summary>
        void SendMessage<T>(T message) where T : TRequest;

        /// <summary>
        /// 增加<see cref="ICommonRespMessage"/>类型Handler
        /// </summary>
        void AddCommonHandler<T>(Action<T> action) where T : ICommonRespMessage;

        /// <summary>
        /// 发送<see cref="ICommonReqMessage"/> 类型消息
        /// </summary>
        void SendCommonMessage<T>(T message) where T : ICommonReqMessage;

        /// <summary>
        /// 链接
        /// </summary>
        void Connect();

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();

        /// <summary>
        /// Only closing is surfaced as an event here.
        /// </summary>
        event EventHandler OnClosed;
    }
}
