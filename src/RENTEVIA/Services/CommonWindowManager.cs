using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.Interface;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.UI.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The commands that open the shared windows; a GoToCharge request opens the charge window.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class CommonWindowManager : ICommonWindowManager
    {
        private readonly ICalabashModule module;
        private readonly IMessageBus messageBus;

        public CommonWindowManager(ILiveModule liveModule, IMessageBus messageBus)
        {
            this.module = liveModule;
            this.messageBus = messageBus;
            this.messageBus.Subscre<GoToCharge>(e =>
            {
                Application.Current?.Dispatcher.Invoke(() => CreateChargeWindow().Execute(null));
            }, 9999);
        }

        /// <summary>
        /// The sign-in page is part of the main window: shows it again (NeedLogin may come from
        /// the browser's thread).
        /// </summary>
        public ICommand ShowLoginWindow()
        {
            return new CalabashCommand(x => Application.Current?.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow?.DataContext is MainWindow main)
                {
                    main.LoginBrowserVisibility = Visibility.Visible;
                }
            }));
        }

        public ICommand CreateChargeWindow()
        {
            return new CalabashCommand(x => ShowDialog("charge/ChargeWindow.xaml", "vm.assistant.rentevia.charge"));
        }

        public ICommand CreateTaobaoStreamCodeConsoleWindow()
        {
            return new CalabashCommand(x => ShowDialog("streamcode/taobaoStreamCodeConsole.xaml", "vm.assistant.rentevia.taobaoStreamCodeConsole"));
        }

        public ICommand UserLogout()
        {
            return new CalabashCommand(x => messageBus.Publish(new Calabash.Common.Messages.UserLogout()));
        }

        private void ShowDialog(string view, string viewModelKey)
        {
            var window = UIHelper.CreateWindow(module, view, viewModelKey);
            window.Owner = Application.Current?.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
    }
}
