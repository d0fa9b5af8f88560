/*
 * Describes a danmu session that connects and closes, takes typed request messages through one
 * generic method, and raises connected, closed and typed response-message events.
 */
using System;
using Calabash.DanmuMessage.Messages;

namespace Calabash.DanmuMessage
{
    interface IDanmSession
    {
        /// <summary>
        /// 连接
        /// </summary>
        void Connect();

        /// <summary>
        /// 关闭
        /// </summary>
        void Close();

        /// <summary>
        /// 处理发送消息
        /// </summary>
        void HandlerReqMessage<T>(T msg) where T : IReqMessage;

        event EventHandler Connected;
        event EventHandler Closed;
        event EventHandler<IRespMessage> OnMessage;
    }
}
