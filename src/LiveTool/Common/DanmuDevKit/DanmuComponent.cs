using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Calabash.Platform.Model;
using LiveTool.Interface.DataModels.Danmu;
using LiveTool.Interface.Services;
using RENTEVIA.Abstract;

namespace LiveTool.Common.DanmuDevKit
{
    /// <summary>
    /// Opens the room the <see cref="LiveRoomProvider"/> selects on a session of the factory,
    /// keeps the room's state and raises the session's messages as events.
    /// </summary>
    public class DanmuComponent : IDanmuComponent
    {
        private readonly IDanmuSessionFactory sessionFactory;
        private readonly LiveRoomProvider liveRoomProvider;
        private readonly ConcurrentDictionary<PropertyType, PropertyValue> propertyValues = new ConcurrentDictionary<PropertyType, PropertyValue>();
        private readonly object sync = new object();
        private IDanmuSession session;

        public DanmuComponent(IDanmuSessionFactory sessionFactory, LiveRoomProvider liveRoomProvider)
        {
            this.sessionFactory = sessionFactory;
            this.liveRoomProvider = liveRoomProvider;
            liveRoomProvider.Changed += OnRoomChanged;
        }

        public RoomStatus Status { get; private set; }

        public string PlatformInfo { get; private set; }

        public RoomInfo RoomInfo { get; private set; }

        public User AnchorInfo { get; private set; }

        public IEnumerable<Image> Faces { get; private set; }

        public IEnumerable<Image> Grades { get; private set; }

        public IEnumerable<Image> Titles { get; private set; }

        public IEnumerable<Gift> Gifts { get; private set; }

        public IEnumerable<string> RoomGiftList { get; private set; }

        public IEnumerable<Property> Properties { get; private set; }

        public IEnumerable<PropertyValue> PropertyValues => propertyValues.Values;

        public event EventHandler<Logger> OnLogger;
        public event EventHandler<RoomOpenArgs> OnRoomOpen;
        public event EventHandler<ChatMessage> OnChatMessage;
        public event EventHandler<JoinRoomMessage> OnJoinRoomMessage;
        public event EventHandler<GiveGiftMessage> OnSendGiftMessage;
        public event EventHandler<FollowMessage> OnFollowMessage;
        public event EventHandler<NoticeMessage> OnNoticeMessage;
        public event EventHandler<IEnumerable<Gift>> OnGiftChanged;
        public event EventHandler<PropertyValue> OnPropertyValueChanged;
        public event EventHandler<CustomMessage> OnCustomMessage;

        /// <summary>
        /// Closes the session of the room followed so far and opens the selected one; an empty
        /// room id only closes.
        /// </summary>
        private void OnRoomChanged(object sender, EventArgs e)
        {
            lock (sync)
            {
                if (session != null)
                {
                    session.OnMessage -= OnSessionMessage;
                    session.Close();
                    session = null;
                }
                Status = RoomStatus.Closed;
                propertyValues.Clear();
                PlatformInfo = liveRoomProvider.PlatformId;
                if (string.IsNullOrEmpty(liveRoomProvider.RoomId))
                {
                    return;
                }
                session = sessionFactory.Create(liveRoomProvider.PlatformId, liveRoomProvider.RoomId, liveRoomProvider.Cookies);
                session.OnMessage += OnSessionMessage;
                Status = RoomStatus.Connecting;
                session.Open();
            }
        }

        /// <summary>
        /// The sender is the session; a message of a session already closed is dropped.
        /// </summary>
        private void OnSessionMessage(object sender, object message)
        {
            if (sender != session)
            {
                return;
            }
            switch (message)
            {
                case RoomOpenArgs e:
                    RoomInfo = e.RoomInfo;
                    AnchorInfo = e.AnchorInfo;
                    Faces = e.Faces;
                    Grades = e.Grades;
                    Titles = e.Titles;
                    Gifts = e.Gifts;
                    RoomGiftList = e.RoomGiftList;
                    Properties = e.Properties;
                    Status = RoomStatus.Open;
                    OnRoomOpen?.Invoke(this, e);
                    break;
                case ChatMessage e:
                    OnChatMessage?.Invoke(this, e);
                    break;
                case JoinRoomMessage e:
                    OnJoinRoomMessage?.Invoke(this, e);
                    break;
                case GiveGiftMessage e:
                    OnSendGiftMessage?.Invoke(this, e);
                    break;
                case FollowMessage e:
                    OnFollowMessage?.Invoke(this, e);
                    break;
                case NoticeMessage e:
                    OnNoticeMessage?.Invoke(this, e);
                    break;
                case PropertyValue e:
                    propertyValues[e.Type] = e;
                    OnPropertyValueChanged?.Invoke(this, e);
                    break;
                case IEnumerable<Gift> e:
                    Gifts = e;
                    OnGiftChanged?.Invoke(this, e);
                    break;
                case Logger e:
                    OnLogger?.Invoke(this, e);
                    break;
                case CustomMessage e:
                    OnCustomMessage?.Invoke(this, e);
                    break;
            }
        }
    }
}
