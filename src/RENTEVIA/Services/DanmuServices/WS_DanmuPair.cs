/*
 * Forwards one room component's events to one websocket client as JSON text. Each handler wraps
 * its event data in a dictionary holding a type name and the data. Reply serializes that with
 * Json.NET and sends the UTF-8 bytes as a text frame. BindDispatcher attaches the ten handlers to
 * a component and UnBindDispatcher detaches them. OnPlatFormHandler reads the bound component, so
 * it must come after binding.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface.DataModels.Danmu;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace RENTEVIA.Services.DanmuServices
{
    class WS_DanmuPair
    {
        private IWebSocketClient webSocketClient { get; set; }
        /// <summary>
        /// The currently bound component; set by BindDispatcher and not cleared by
        /// UnBindDispatcher.
        /// </summary>
        private IDanmuComponent danmuComponent { get; set; }
        private IMessageBus messageBus;

        public WS_DanmuPair(IWebSocketClient webSocketClient, IMessageBus messageBus)
        {
            this.webSocketClient = webSocketClient;
            this.messageBus = messageBus;
        }



        private void OnLogger(object sender, Logger e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnLogger" },
                { "data", e }
            };
            // Only level 99 entries reach the client, while every entry is written to the console.
            if (e.Level == 99)
            {
                Reply(dictionary);
            }
            Console.WriteLine(e.Content);
        }
        private void OnRoomOpen(object sender, RoomOpenArgs e)
        {
            // Platform info is sent ahead of the room data each time a room opens.
            OnPlatFormHandler();
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnRoomOpen" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnChatMessage(object sender, ChatMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnChatMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnJoinRoomMessage(object sender, JoinRoomMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnJoinRoomMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnSendGiftMessage(object sender, GiveGiftMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnSendGiftMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnFollowMessage(object sender, FollowMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnFollowMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnNoticeMessage(object sender, NoticeMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnNoticeMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }
        /// <summary>
        /// Same type name the manager uses for the values it sends on binding, so the client treats
        /// snapshot and live changes alike.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyValue e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnPropertyValueChange" },
                { "data", e }
            };
            Reply(dictionary);
        }
        /// <summary>
        /// The whole collection passed by the event goes as one message.
        /// </summary>
        private void OnGiftChanged(object sender, IEnumerable<Gift> e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnGiftChange" },
                { "data", e }
            };
            Reply(dictionary);
        }
        private void OnCustomMessage(object sender, CustomMessage e)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnCustomMessage" },
                { "data", e }
            };
            Reply(dictionary);
        }

        /// <summary>
        /// Reads the bound component's platform info, so BindDispatcher must have run first.
        /// </summary>
        public void OnPlatFormHandler()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "type", "OnPlatformInfo" },
                { "data", danmuComponent.PlatformInfo }
            };
            Reply(dictionary);
        }

        /// <summary>
        /// Takes any object. The handlers pass a type/data dictionary, which Json.NET writes as an
        /// object such as {"type":"OnChatMessage","data":{...}}.
        /// </summary>
        public void Reply(object data)
        {
            var msg = JsonConvert.SerializeObject(data);
            var msg_buffer = Encoding.UTF8.GetBytes(msg);
            webSocketClient.Send(msg_buffer, MessageType.Text);
        }

        /// <summary>
        /// Does not detach an earlier binding. Each call adds another set of handlers, so
        /// UnBindDispatcher must run before switching components, or events are sent once per
        /// binding.
        /// </summary>
        public void BindDispatcher(IDanmuComponent danmuComponent)
        {
            this.danmuComponent = danmuComponent;
            danmuComponent.OnLogger += OnLogger;
            danmuComponent.OnRoomOpen += OnRoomOpen;
            danmuComponent.OnChatMessage += OnChatMessage;
            danmuComponent.OnJoinRoomMessage += OnJoinRoomMessage;
            danmuComponent.OnSendGiftMessage += OnSendGiftMessage;
            danmuComponent.OnFollowMessage += OnFollowMessage;
            danmuComponent.OnNoticeMessage += OnNoticeMessage;
            danmuComponent.OnGiftChanged += OnGiftChanged;
            danmuComponent.OnPropertyValueChanged += OnPropertyValueChanged;
            danmuComponent.OnCustomMessage += OnCustomMessage;
        }

        public void UnBindDispatcher()
        {
            // A pair that was never bound has nothing to detach.
            if (danmuComponent == null)
            {
                return;
            }
            // Removes exactly the handlers BindDispatcher added; an event added there needs a
            // matching removal here.
            danmuComponent.OnLogger -= OnLogger;
            danmuComponent.OnRoomOpen -= OnRoomOpen;
            danmuComponent.OnChatMessage -= OnChatMessage;
            danmuComponent.OnJoinRoomMessage -= OnJoinRoomMessage;
            danmuComponent.OnSendGiftMessage -= OnSendGiftMessage;
            danmuComponent.OnFollowMessage -= OnFollowMessage;
            danmuComponent.OnNoticeMessage -= OnNoticeMessage;
            danmuComponent.OnGiftChanged -= OnGiftChanged;
            danmuComponent.OnPropertyValueChanged -= OnPropertyValueChanged;
            danmuComponent.OnCustomMessage -= OnCustomMessage;
        }
    }
}
