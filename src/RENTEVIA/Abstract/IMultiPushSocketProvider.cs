/*
 * Adds three things to the websocket handler and client contracts: handler registration per
 * IRespMessage type, raw string sending, and a bool client-status event.
 */
using Calabash.Common;
using Calabash.Protocol;
using System;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushSocketProvider : IWebSocketMessageHandler, IWebSocketClientProvider
    {
        void AddHandler<T>(Action<T> action) where T : IRespMessage;

        void Send(string message);


        event EventHandler<bool> OnClientStatusChanged;
    }
}
