using System;

namespace Calabash.Common
{
    /// <summary>
    /// In-process publish and subscribe by message type.
    /// </summary>
    public interface IMessageBus
    {
        void Publish<T>(T message);

        /// <summary>
        /// Handlers of one type run in ascending priority order.
        /// </summary>
        void Subscre<T>(Action<T> handler, int priority);

        void Desubscre<T>(Action<T> handler);
    }
}
