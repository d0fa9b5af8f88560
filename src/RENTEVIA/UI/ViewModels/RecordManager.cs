using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.Interface;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Common;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// 直播录制: the rooms added by URL, their live and record status, start and stop of their
    /// recording, and the Kuaishou sign-in.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.recordmanager")]
    class RecordManager : ViewModel, IRecordInit
    {
        private readonly IRecordProvider recordProvider;
        private readonly IMessageBus messageBus;
        private readonly ILiveModule module;
        private string _url;
        private string _message;

        public RecordManager(IRecordProvider recordProvider, IMessageBus messageBus, ILiveModule module)
        {
            this.recordProvider = recordProvider;
            this.messageBus = messageBus;
            this.module = module;
        }

        public void Initialization()
        {
            recordProvider.LoadCache();
            messageBus.Subscre<RecordMessage>(OnRecordMessage, 9999);
            messageBus.Subscre<RecordLoginMessage>(OnRecordLoginMessage, 9999);
            recordProvider.Start();
            TriggerPropertyChanged(nameof(Sessions));
        }

        [Obfuscation(Exclude = true)]
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                TriggerPropertyChanged(nameof(Url));
            }
        }

        [Obfuscation(Exclude = true)]
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                TriggerPropertyChanged(nameof(Message));
            }
        }

        [Obfuscation(Exclude = true)]
        public List<IRecordSession> Sessions => recordProvider.Sessions.ToList();

        [Obfuscation(Exclude = true)]
        public ICommand Add => new CalabashCommand(async _ =>
        {
            var result = await recordProvider.CreateSessionAsync(Url);
            switch (result.Item2)
            {
                case SessionResult.Success:
                    recordProvider.SetCache();
                    Url = null;
                    Message = "已添加";
                    break;
                case SessionResult.Repeat:
                    Message = "该直播间已添加";
                    break;
                default:
                    Message = "请输入抖音或快手的直播间地址";
                    break;
            }

            TriggerPropertyChanged(nameof(Sessions));
        });

        [Obfuscation(Exclude = true)]
        public ICommand Start => new CalabashCommand<IRecordSession>(session =>
        {
            var dialog = UIHelper.CreateWindow(module, "record/RecordStartDialog.xaml", ViewModelKeys.RecordStartDialog);
            var vm = dialog.DataContext as RecordStartDialog;
            vm.Folder = session.Folder;
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.ShowDialog() == true)
            {
                session.Folder = vm.Folder;
                recordProvider.RecordStart(session);
                recordProvider.SetCache();
            }
        });

        [Obfuscation(Exclude = true)]
        public ICommand Stop => new CalabashCommand<IRecordSession>(session => Task.Run(() => recordProvider.RecordEnd(session)));

        [Obfuscation(Exclude = true)]
        public ICommand Remove => new CalabashCommand<IRecordSession>(session =>
        {
            var dialog = UIHelper.CreateWindow(module, "record/RecordRemoveDialog.xaml", ViewModelKeys.RecordRemoveDialog);
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.ShowDialog() == true)
            {
                Task.Run(() =>
                {
                    recordProvider.RemoveSession(session);
                    recordProvider.SetCache();
                });
            }
        });

        [Obfuscation(Exclude = true)]
        public ICommand KuaishouLogin => new CalabashCommand(_ => recordProvider.GetPlatformByKey(RecordPlatformKeys.Kuaishou).Login.OpenWindow(Application.Current.MainWindow));

        private void OnRecordMessage(RecordMessage message)
        {
            Application.Current?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Message = $"{message.Session.Room.Nick ?? message.Session.Room.RoomId}: {message.Message}";
                TriggerPropertyChanged(nameof(Sessions));
            }));
        }

        private void OnRecordLoginMessage(RecordLoginMessage message)
        {
            Application.Current?.Dispatcher.BeginInvoke(new System.Action(() => Message = message.Message));
        }

        protected override void Dispose()
        {
            messageBus.Desubscre<RecordMessage>(OnRecordMessage);
            messageBus.Desubscre<RecordLoginMessage>(OnRecordLoginMessage);
            recordProvider.Stop();
        }
    }
}
