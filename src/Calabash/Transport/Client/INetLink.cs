using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Calabash.Transport.Client
{
    /// <summary>
    /// Error is a separate terminal state from Closed.
    /// </summary>
    enum NetLinkState
    {
        Ready,
        Connecting,
        Open,
        Closing,
        Closed,
        Error
    }

    /// <summary>
    /// Raw byte link underneath the transport client.
    /// </summary>
    interface INetLink
    {
        /// <summary>
        /// 链接
        /// </summary>
        Task Connect();

        /// <summary>
        /// 关闭
        /// </summary>
        Task Close();

        /// <summary>
        /// 发送消息
        /// </summary>
        void Send(byte[] data);

        /// <summary>
        /// 打开
        /// </summary>
        event EventHandler OnOpen;

        /// <summary>
        /// 关闭
        /// </summary>
        event EventHandler OnClosed;

        /// <summary>
        /// 错误
        /// </summary>
        event EventHandler OnError;

        /// <summary>
        /// 数据
        /// </summary>
        event EventHandler<LinkDataArgs> OnData;

        /// <summary>
        /// 状态
        /// </summary>
        NetLinkState State { get; }
    }
}
