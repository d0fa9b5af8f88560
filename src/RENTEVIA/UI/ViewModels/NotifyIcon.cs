/*
 * View model behind the tray icon menu. It shows and restores the main window, toggles launching
 * at system startup, opens About, and exits after a warning when a live room is active. The
 * startup flag is read from the service at construction and afterwards changes only through the
 * AutoStartupChanged handler. That handler applies it on the UI dispatcher before notifying
 * bindings.
 */
using System.Reflection;
using Calabash.Common;
using Calabash.UI;
using System.Windows.Input;
using LiveTool.UI.Commands;
using System.Windows;
using RENTEVIA.Abstract;
using Calabash.UI.Common;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.notifyicon")]
    class NotifyIcon : ViewModel
    {
        private readonly ICalabashApplication application;
        private readonly IAutoStartupService autoStartupService;
        private bool isAutoStartup;
        private readonly IMultiPushRoomService roomService;
        private readonly IMessageBoxHelper messageBoxHelper;

        [Obfuscation(Exclude = true)]
        public ICommand About { get; } = CreateCommand(AppCommands.About);
        public NotifyIcon(ICalabashApplication application,
                          IAutoStartupService autoStartupService,
                          IMultiPushRoomService roomService,
                          IMessageBoxHelper messageBoxHelper)
        {
            this.application = application;
            this.autoStartupService = autoStartupService;
            this.isAutoStartup = this.autoStartupService.IsAutoStartUp;
            this.roomService = roomService;
            this.messageBoxHelper = messageBoxHelper;
            this.ShowMainForm = new CalabashCommand(this.ShowMainFormHandler);
            this.Exit = new CalabashCommand(this.ExitHandler);
            this.AutoStartup = new CalabashCommand(this.AutoStartupHandler);
            this.autoStartupService.AutoStartupChanged += this.OnAutoStartupChanged;
        }

        private void OnAutoStartupChanged(object sender, bool e)
        {
            // Runs the update on the UI dispatcher so bindings see the change on the thread that
            // owns them.
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                this.isAutoStartup = e;
                this.TriggerPropertyChanged(nameof(this.IsAutoStartup));
            });
        }

        private void AutoStartupHandler(object obj)
        {
            // Toggles from the cached flag: enabled cancels startup, disabled creates it; the flag
            // shown to bindings changes only when the service raises AutoStartupChanged.
            if (this.isAutoStartup)
            {
                this.autoStartupService.CacelStartup();
            }
            else
            {
                this.autoStartupService.CreateStartup();
            }
        }

        private void ExitHandler(object obj)
        {
            // With an active room the user must answer OK to continue; any other result returns
            // and keeps the application running.
            if (this.roomService.ExistActionRoom())
            {
                if (messageBoxHelper.Show(Application.Current.MainWindow,
                                  "检测到您正在直播，如果关闭，直播将会中断",
                                  "警告",
                                  MessageBoxButton.OKCancel, true) != MessageBoxResult.OK)
                {
                    return;
                }
            }
            this.application.Shutdown(0);
        }

        private void ShowMainFormHandler(object obj)
        {
            // Makes the main window visible, restores it from minimized and brings it forward; a
            // window that is already active is left as it is.
            Window window = Application.Current.MainWindow;
            if (!window.IsVisible)
            {
                window.Show();
            }
            if (!window.IsActive)
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
            }
        }

        private static ICommand CreateCommand(RoutedUICommand cmd, object param = null)
        {
            return new CalabashCommand(obj =>
            {
                cmd.Execute(obj, Application.Current.MainWindow);
            });
        }

        [Obfuscation(Exclude = true)]
        public ICommand ShowMainForm { get; }
        [Obfuscation(Exclude = true)]
        public ICommand AutoStartup { get; }
        /// <summary>
        /// Read-only for bindings; OnAutoStartupChanged updates the backing flag and raises the
        /// notification.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsAutoStartup { get => this.isAutoStartup; }
        [Obfuscation(Exclude = true)]
        public ICommand Exit { get; }
    }
}
