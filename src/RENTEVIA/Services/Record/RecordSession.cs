using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System;
using System.IO;
using System.Threading;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// One recorded live room. ResetEvent is signalled while no download runs.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class RecordSession : IRecordSession
    {
        private readonly IMessageBus messageBus;

        public RecordSession(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        public string SessionId { get; } = Guid.NewGuid().ToString("N");
        public IRecordRoom Room { get; private set; }
        public IRecordPlatform Platform { get; private set; }
        public bool IsRecording { get; set; }
        public RecordStatus RecordStatus { get; set; }
        public string Folder { get; set; }
        public ManualResetEvent ResetEvent { get; } = new ManualResetEvent(true);

        public void Initialization(IRecordPlatform platform, IRecordRoom room)
        {
            Platform = platform;
            Room = room;
            Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.DoNotVerify), "Rentevia", platform.Key, room.RoomId);
        }

        public void NotifyChanged(ChangedType type, string message)
        {
            messageBus.Publish(new RecordMessage { Session = this, ChangedType = type, Message = message });
        }
    }
}
