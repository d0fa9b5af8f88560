/*
 * Serves the "multipush" WebSocket endpoint. Frames from clients are decoded as UTF-8 JSON and
 * typed by their cmd field. They are then queued and handled one at a time on a long-running
 * background task, which looks up a handler by each message's exact type. Outgoing commands go to
 * every connected client as text frames. A client map and an interlocked counter track
 * connections, and the status event fires when the count moves from zero to one or back to zero;
 * the host calls in through the three delegate properties.
 */
using Calabash.Common;
using Calabash.Protocol;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class MultiPushSocketProvider : IMultiPushSocketProvider, IWebSocketMessageHandler, IWebSocketClientProvider
    {
        /// <summary>
        /// Kept beside clients and changed with Interlocked, so HasClient and the zero/one
        /// transitions read a single counter.
        /// </summary>
        long client_count = 0;
        ConcurrentDictionary<string, IWebSocketClient> clients = new ConcurrentDictionary<string, IWebSocketClient>();
        /// <summary>
        /// Unbounded queue: OnData adds and MessageHandler takes, so handlers run on the consumer
        /// task and not inside OnData.
        /// </summary>
        readonly BlockingCollection<IRespMessage> messasges = new BlockingCollection<IRespMessage>();
        readonly string socketname = "multipush";
        readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// One handler per exact message type; a later AddHandler for the same type replaces the
        /// earlier one.
        /// </summary>
        readonly Dictionary<Type, Action<IRespMessage>> handlers = new Dictionary<Type, Action<IRespMessage>>();
        public MultiPushSocketProvider(IWebSocketMessageHandlerRegister register)
        {
            register.Register(socketname, this);
            // LongRunning suits a loop that blocks in Take for the life of the instance.
            Task.Factory.StartNew(MessageHandler, cancellationTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        private void MessageHandler()
        {
            while (true)
            {
                try
                {
                    // Blocks until a message arrives; cancelling the token throws
                    // OperationCanceledException, which is the only way out of the loop.
                    var msg = messasges.Take(cancellationTokenSource.Token);
                    if (msg != null)
                    {
                        Action<IRespMessage> action = null;
                        // Lookup is by exact runtime type, so a handler registered for a base type
                        // does not receive derived messages, and messages with no handler are
                        // dropped.
                        handlers.TryGetValue(msg.GetType(), out action);
                        if (action != null)
                        {
                            try
                            {
                                action.Invoke(msg);
                            }
                            catch (Exception exc)
                            {
                                // A failing handler is reported to the console, and the loop goes
                                // on to the next message.
                                Console.WriteLine(exc.Message);
                                Console.WriteLine(exc.StackTrace);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Other errors are swallowed, and the loop keeps taking messages.
                    if (ex is OperationCanceledException) break;
                }
            }
        }

        /// <summary>
        /// Wraps the typed action in a cast so it fits the IRespMessage table; the cast holds
        /// because dispatch uses the exact type.
        /// </summary>
        public void AddHandler<T>(Action<T> action) where T : IRespMessage
        {
            var t = typeof(T);
            if (!handlers.ContainsKey(t))
            {
                handlers.Add(t, (msg) =>
                {
                    action((T)msg);
                });
            }
            else
            {
                handlers[t] = (msg) =>
                {
                    action((T)msg);
                };
            }
        }

        public bool HasClient => Interlocked.Read(ref client_count) > 0;

        /// <summary>
        /// Serialises data as JSON and sends it as a text frame to every client. A string is
        /// already JSON (Send passes one), so it goes out as it is.
        /// </summary>
        void Reply(object data)
        {
            var strdata = data as string ?? JsonConvert.SerializeObject(data);
            var buffer = Encoding.UTF8.GetBytes(strdata);
            clients.Values.ToList().ForEach(p =>
            {
                p.Send(buffer, MessageType.Text);
            });
        }

        private void OnConnect(IWebSocketClient client)
        {
            // A duplicate id is ignored entirely, so neither the count nor clientConnect sees it.
            if (!clients.TryAdd(client.Id, client)) return;
            // The increment tells which client took the count from zero to one, so the status
            // event fires true only once for that change.
            if (Interlocked.Increment(ref client_count) == 1)
            {
                OnClientStatusChanged?.Invoke(this, true);
            }
            clientConnect?.Invoke(this, client);
        }

        private void OnClosed(IWebSocketClient client)
        {
            // Only a client that is actually removed lowers the count; clientClosed is raised
            // either way, even for an id that was never added.
            if (clients.TryRemove(client.Id, out _))
                if (Interlocked.Decrement(ref client_count) == 0 && !HasClient)
                {
                    OnClientStatusChanged?.Invoke(this, false);
                }
            clientClosed?.Invoke(this, client);
        }

        private void OnData(IWebSocketClient client, byte[] data, MessageType messageType)
        {
            // Empty frames are dropped; messageType is not checked, so binary frames are decoded
            // as UTF-8 too.
            if (data is null || data.Length == 0) return;
            IRespMessage msg = ToMessage(Encoding.UTF8.GetString(data));
            // Frames that yield no message are not queued.
            if (msg != null)
                messasges.Add(msg);
        }

        /// <summary>
        /// Parses twice: first as the base message to read Cmd, then the whole string again as the
        /// type for that command. Example: cmd UpdateCodec yields a MultiPushCodeMessage. An
        /// unknown cmd keeps the base message. A parse error returns whatever was assigned so far,
        /// which is null if the first parse failed.
        /// </summary>
        public IRespMessage ToMessage(string msg)
        {
            IMultiPushMessage message = null;
            try
            {
                message = JsonConvert.DeserializeObject<MultiPushBaseMessage>(msg);
                switch (message.Cmd)
                {
                    case "Add":
                    case "Delete":
                    case "Started":
                    case "Stopped":
                    case "UpdateOutputSetting":
                        message = JsonConvert.DeserializeObject<MultiPushStreamMessage>(msg);
                        break;
                    case "UpdateAllSettings":
                        message = JsonConvert.DeserializeObject<MultiPushFullMessage>(msg);
                        break;
                    case "UpdateStreamStatus":
                        message = JsonConvert.DeserializeObject<MultiPushStreamStatusMessage>(msg);
                        break;
                    case "UpdateCodec":
                        message = JsonConvert.DeserializeObject<MultiPushCodeMessage>(msg);
                        break;
                    case "Status":
                        message = JsonConvert.DeserializeObject<MultiPushConnectStatusMessage>(msg);
                        break;
                    default:
                        break;
                }
            }
            catch
            {

            }
            return message;
        }

        public void Send(string message)
        {
            this.Reply(message);
        }

        /// <summary>
        /// Read-only view of the live map, so readers also see clients added or removed later.
        /// </summary>
        public IReadOnlyDictionary<string, IWebSocketClient> Clients => clients;

        public event EventHandler<bool> OnClientStatusChanged;

        /// <summary>
        /// Backing events for the explicit interface events, raised from OnConnect and OnClosed.
        /// </summary>
        event EventHandler<IWebSocketClient> clientConnect;
        event EventHandler<IWebSocketClient> clientClosed;
        event EventHandler<IWebSocketClient> IWebSocketClientProvider.OnClientClosed
        {
            add => clientClosed += value;
            remove => clientClosed -= value;
        }

        event EventHandler<IWebSocketClient> IWebSocketClientProvider.OnClientConnect
        {
            add => clientConnect += value;
            remove => clientConnect -= value;
        }

        /// <summary>
        /// Delegates the host calls; they share names with the interface events but are separate
        /// members.
        /// </summary>
        public Action<IWebSocketClient> OnClientConnect => this.OnConnect;

        public Action<IWebSocketClient, byte[], MessageType> OnCleintData => this.OnData;

        public Action<IWebSocketClient> OnClientClosed => this.OnClosed;
    }
}
