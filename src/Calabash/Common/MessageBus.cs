using System;
using System.Collections.Generic;
using System.Linq;

namespace Calabash.Common
{
    /// <summary>
    /// Runs the handlers of a message type in priority order on the publishing thread; a handler
    /// that throws is logged and does not stop the others.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    public class MessageBus : IMessageBus
    {
        private readonly Dictionary<Type, List<(Delegate handler, int priority)>> handlers = new Dictionary<Type, List<(Delegate, int)>>();
        private readonly ILogger logger;

        public MessageBus(ILoggerProvider loggerProvider)
        {
            logger = loggerProvider.GetLogger(nameof(MessageBus));
        }

        public void Publish<T>(T message)
        {
            Action<T>[] list;
            lock (handlers)
            {
                if (!handlers.TryGetValue(typeof(T), out var entries))
                    return;
                list = entries.Select(e => (Action<T>)e.handler).ToArray();
            }
            foreach (var handler in list)
            {
                try
                {
                    handler(message);
                }
                catch (Exception ex)
                {
                    logger.Error($"{typeof(T).Name} handler failed: {ex}");
                }
            }
        }

        public void Subscre<T>(Action<T> handler, int priority)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(typeof(T), out var entries))
                    handlers[typeof(T)] = entries = new List<(Delegate, int)>();
                var index = entries.FindIndex(e => e.priority > priority);
                entries.Insert(index < 0 ? entries.Count : index, (handler, priority));
            }
        }

        public void Desubscre<T>(Action<T> handler)
        {
            lock (handlers)
            {
                if (handlers.TryGetValue(typeof(T), out var entries))
                    entries.RemoveAll(e => e.handler.Equals(handler));
            }
        }
    }
}
