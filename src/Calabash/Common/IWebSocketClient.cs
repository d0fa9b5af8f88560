using System;
using System.Collections.Generic;

namespace Calabash.Common
{
    /// <summary>
    /// One connection on the local WebSocket server.
    /// </summary>
    public interface IWebSocketClient
    {
        string Id { get; }

        void Send(byte[] data, MessageType messageType);
    }

    /// <summary>
    /// The clients a handler holds, and their connect and close.
    /// </summary>
    public interface IWebSocketClientProvider
    {
        IReadOnlyDictionary<string, IWebSocketClient> Clients { get; }

        event EventHandler<IWebSocketClient> OnClientConnect;

        event EventHandler<IWebSocketClient> OnClientClosed;
    }
}
