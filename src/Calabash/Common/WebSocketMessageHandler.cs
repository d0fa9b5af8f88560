/*
 * Declares the callbacks a WebSocket message handler exposes, for a client connecting, data
 * arriving tagged as text or binary, and a client closing, plus a registry that stores handlers
 * under a business key.
 */
using System.Collections.Concurrent;

namespace Calabash.Common
{
    public enum MessageType
    {
        Text,
        Binary
    }

    public interface IWebSocketMessageHandler
    {
        System.Action<IWebSocketClient> OnClientConnect { get; }
        System.Action<IWebSocketClient, byte[], MessageType> OnCleintData { get; }
        System.Action<IWebSocketClient> OnClientClosed { get; }
    }

    public interface IWebSocketMessageHandlerRegister
    {
        bool Register(string business_key, IWebSocketMessageHandler handler);
    }
}
