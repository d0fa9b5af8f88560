using System;
using System.Reflection;
using Calabash.UI;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// One room in the multi-push list, bound by the views. A new room gets a fresh stream id,
    /// since the saved config matches rooms on Stream.Id.
    /// </summary>
    internal class MultiPushRoom : ViewModel, IMultiPushRoom
    {
        private MultiPushPlatForm platForm;
        private string remark;
        private MultiPushStreamPushStatus status;

        [Obfuscation(Exclude = true)]
        public IMultiPushStream Stream { get; } = new RoomStream { Id = Guid.NewGuid().ToString("N"), Delay = "0" };

        [Obfuscation(Exclude = true)]
        public IMultiPushStreamStatus StreamStatus { get; } = new RoomStreamStatus();

        [Obfuscation(Exclude = true)]
        public MultiPushPlatForm PlatForm { get => platForm; set => Set(ref platForm, value, nameof(PlatForm)); }

        [Obfuscation(Exclude = true)]
        public string Remark { get => remark; set => Set(ref remark, value, nameof(Remark)); }

        [Obfuscation(Exclude = true)]
        public MultiPushStreamPushStatus Status { get => status; set => Set(ref status, value, nameof(Status)); }

        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            TriggerPropertyChanged(name);
        }

        class RoomStream : ViewModel, IMultiPushStream
        {
            private string key, path, delay, id, name;

            public string Key { get => key; set { key = value; TriggerPropertyChanged(nameof(Key)); } }
            public string Path { get => path; set { path = value; TriggerPropertyChanged(nameof(Path)); } }
            public string Delay { get => delay; set { delay = value; TriggerPropertyChanged(nameof(Delay)); } }
            public string Id { get => id; set { id = value; TriggerPropertyChanged(nameof(Id)); } }
            public string Name { get => name; set { name = value; TriggerPropertyChanged(nameof(Name)); } }
        }

        class RoomStreamStatus : ViewModel, IMultiPushStreamStatus
        {
            private string liveTime, lostFrameRate, realtimeBitrate, streamId, streamName;

            public string LiveTime { get => liveTime; set { liveTime = value; TriggerPropertyChanged(nameof(LiveTime)); } }
            public string LostFrameRate { get => lostFrameRate; set { lostFrameRate = value; TriggerPropertyChanged(nameof(LostFrameRate)); } }
            public string RealtimeBitrate { get => realtimeBitrate; set { realtimeBitrate = value; TriggerPropertyChanged(nameof(RealtimeBitrate)); } }
            public string StreamId { get => streamId; set { streamId = value; TriggerPropertyChanged(nameof(StreamId)); } }
            public string StreamName { get => streamName; set { streamName = value; TriggerPropertyChanged(nameof(StreamName)); } }
        }
    }
}
