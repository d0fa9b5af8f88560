/*
 * Bridges websocket clients to room danmu components. Each connecting client gets a WS_DanmuPair
 * keyed by its id, and a later JSON message naming a session id binds that pair to the matching
 * room. Once bound, the pair forwards the room's events to the socket. If the room is already
 * open, the current room data and property values are pushed at once, so the client need not wait
 * for the next open event. Closing unbinds and removes the pair. The connect, data and close
 * handlers are exposed as delegate properties for the socket layer to call.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface.DataModels.Danmu;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace RENTEVIA.Services.DanmuServices
{
    [Inject(LifetimeType.Singleton)]
    class DanmuWebsocketManager : IDanmuWebsocketManager
    {
        /// <summary>
        /// Pairs for connected clients, keyed by client id; a concurrent dictionary because the
        /// connect, data and close callbacks may arrive on different threads.
        /// </summary>
        private ConcurrentDictionary<string, WS_DanmuPair> clients = new ConcurrentDictionary<string, WS_DanmuPair>();
        private IRoomService roomService;

        /// <summary>
        /// Count of accepted connections, changed only through Interlocked so concurrent connects
        /// are counted exactly; read by HasClient.
        /// </summary>
        private long client_count = 0;
        private IMessageBus messageBus;

        public DanmuWebsocketManager(IWebSocketMessageHandlerRegister register, IRoomService roomService, IMessageBus messageBus)
        {
            register.Register("dianshangDanmu", this);
            this.roomService = roomService;
            this.messageBus = messageBus;
        }

        private bool HasClient => Interlocked.Read(ref client_count) > 0;

        private void OnConnect(IWebSocketClient client)
        {
            WS_DanmuPair danmuPair = new WS_DanmuPair(client, messageBus);

            // With a duplicate client id, the first pair is kept and the new one is dropped, with
            // no greeting and no connect event.
            if (!clients.TryAdd(client.Id, danmuPair))
            {
                return;
            }
            Interlocked.Increment(ref client_count);
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnConnect" },
                { "data", client.Id }
            };
            // The greeting's data is the client's own id.
            danmuPair.Reply(dictionary);
            clientConnect?.Invoke(this, client);
            
        }
        private void OnData(IWebSocketClient client, byte[] data, MessageType messageType)
        {
            // The payload is read as UTF-8 JSON. A message without sessionId, or whose session id
            // matches no room, changes nothing.
            var jObject = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(data));
            if (jObject["sessionId"] != null)
            {
                string sessionId = jObject["sessionId"].Value<string>();
                if(roomService.FindRoom(sessionId) is IRoomSession roomSession)
                {
                    var danmuComponent = roomSession.danmuComponent;
                    // clients[client.Id] throws KeyNotFoundException if the client never connected.
                    clients[client.Id].BindDispatcher(danmuComponent);

                    // Only an already open room gets an immediate snapshot. Otherwise the pair's
                    // OnRoomOpen handler sends the same data when the room opens.
                    if (danmuComponent.Status == LiveTool.Interface.Services.RoomStatus.Open)
                    {
                        // Order matches WS_DanmuPair.OnRoomOpen: platform info first, then room
                        // data, then one message per current property value.
                        clients[client.Id].OnPlatFormHandler();
                        RoomOpenArgs roomOpenArgs = new RoomOpenArgs()
                        {
                            RoomInfo = danmuComponent.RoomInfo,
                            AnchorInfo = danmuComponent.AnchorInfo,
                            Faces = danmuComponent.Faces,
                            Grades = danmuComponent.Grades,
                            Titles = danmuComponent.Titles,
                            Gifts = danmuComponent.Gifts,
                            RoomGiftList = danmuComponent.RoomGiftList,
                            Properties = danmuComponent.Properties
                        };
                        Dictionary<string, object> dictionary = new Dictionary<string, object>
                        {
                            { "type", "OnRoomOpen" },
                            { "data", roomOpenArgs }
                        };
                        clients[client.Id].Reply(dictionary);
                        // Each value goes as its own message with the same type name the pair uses
                        // for later changes, so the client handles both alike.
                        danmuComponent.PropertyValues.ToList().ForEach(p => {
                            Dictionary<string, object> property = new Dictionary<string, object>
                            {
                                { "type", "OnPropertyValueChange" },
                                { "data", p }
                            };
                            clients[client.Id].Reply(property);
                        });
                    }
                }
                
            }
        }
        private void OnClosed(IWebSocketClient client)
        {
            if (clients[client.Id] is WS_DanmuPair danmuPair)
            {
                // Unbinding before removal stops the room's events from being sent to a socket
                // that is closing.
                danmuPair.UnBindDispatcher();
                clients.TryRemove(client.Id, out danmuPair);
            }
             
            clientClosed?.Invoke(this, client);
        }

        public IReadOnlyDictionary<string, IWebSocketClient> Clients => null;

        /// <summary>
        /// These properties return method groups, so each read creates a new delegate bound to this
        /// instance.
        /// </summary>
        public Action<IWebSocketClient> OnClientConnect => OnConnect;

        public Action<IWebSocketClient, byte[], MessageType> OnCleintData => OnData;

        public Action<IWebSocketClient> OnClientClosed => OnClosed;
        private event EventHandler<IWebSocketClient> clientClosed;
        /// <summary>
        /// Explicit interface events forward to private events, because the interface event names
        /// are already taken by the handler properties above.
        /// </summary>
        event EventHandler<IWebSocketClient> IWebSocketClientProvider.OnClientClosed
        {
            add => clientClosed += value;
            remove => clientClosed -= value;
        }

        private event EventHandler<IWebSocketClient> clientConnect;
        event EventHandler<IWebSocketClient> IWebSocketClientProvider.OnClientConnect
        {
            add => clientConnect += value;
            remove => clientConnect -= value;
        }
    }
}
