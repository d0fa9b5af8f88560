/*
 * Defines a session proxy that connects, closes, sends raw bytes and raises connected, closed and
 * byte-message events, plus a factory that builds one proxy for a room id and user id from a
 * read-only data dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Calabash.DanmuMessage.Model;

namespace Calabash.DanmuMessage
{
    [Contract("DanmSessionProxy")]
    public interface IDanmSessionProxy
    {
        /// <summary>
        /// Each contract attribute takes the member's own name through nameof, so renaming a member
        /// also changes its contract string.
        /// </summary>
        [Contract(nameof(Connect))] void Connect();
 
        [Contract(nameof(Close))] void Close();
 
        [Contract(nameof(Send))] bool Send(byte[] msg);
 
        [Contract(nameof(Connected))]
        [Obfuscation(Exclude = true)]
        event EventHandler Connected;
        [Contract(nameof(Closed))]
        [Obfuscation(Exclude = true)]
        event EventHandler Closed;
        [Contract(nameof(OnMessage))]
        [Obfuscation(Exclude = true)]
        event EventHandler<byte[]> OnMessage;
    }
 
    [Contract("DanmSessionProxyFactory")]
    interface IDanmSessionProxyFactory
    {
        [Contract(nameof(Create))]
        IDanmSessionProxy Create(
            string roomId,
            string userId, 
            IReadOnlyDictionary<string, object> data);
    }
}
