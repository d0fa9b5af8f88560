/*
 * Manages the multi-push media playlist: the current item and state, adding, reordering, removing,
 * updating and clearing items, and setting the play mode, with a bool status event. The socket
 * provider joins a WebSocket handler with a client provider, keeps a media id, registers typed
 * response handlers, sends strings, and raises client status and media status events.
 */
using Calabash.Protocol;
using Calabash.Util;
using System;
using Calabash.Protocol.Serializer;
using Calabash.Common;
using RENTEVIA.Abstract.Messages;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushMediaProvider
    {
        IMultiPushMediaConfig MediaConfig { get; }

        IMultiPushMedia CurrentMedia { get; set; }

        string CurrentState { get; set; }

        void AddMedia(IMultiPushMedia media);

        void MoveUpMedia(IMultiPushMedia media);

        void MoveDownMedia(IMultiPushMedia media);

        void RemoveMedia(IMultiPushMedia media);

        void UpdateMedia(IMultiPushMedia media);

        void ClearList();

        void UpdatePlayMode(int newMode);

        event EventHandler<bool> OnMediaStatusChanged;
    }

    public interface IMultiPushMediaSocketProvider : IWebSocketMessageHandler, IWebSocketClientProvider
    {
        string MediaId { get; set; }

        void AddHandler<T>(Action<T> action) where T : IRespMessage;

        void Send(string message);

        event EventHandler<bool> OnClientStatusChanged;

        event EventHandler<MultiPushMediaStatusMessage> OnMediaStatusMessage;
    }
}
