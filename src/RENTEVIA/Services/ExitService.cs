using System;
using System.Windows;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.Interface;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    /// <summary>
    /// What closing the main window does: the remembered choice, or the close question when none
    /// is remembered.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ExitService : IExitService
    {
        private readonly ICalabashModule module;
        private readonly IClosedWindowConfigHelper closedWindowConfigHelper;
        private readonly ICalabashApplication application;

        public ExitService(ILiveModule liveModule, IClosedWindowConfigHelper closedWindowConfigHelper, ICalabashApplication application)
        {
            this.module = liveModule;
            this.closedWindowConfigHelper = closedWindowConfigHelper;
            this.application = application;
        }

        /// <summary>
        /// Runs after the window's Closing has returned, because a closing window can neither be
        /// hidden nor own a dialog.
        /// </summary>
        public void Exit(object obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var window = obj as Window ?? Application.Current.MainWindow;
                switch (closedWindowConfigHelper.Current)
                {
                    case ClosedMainWindowAction.MinimizeToTray:
                        window.Hide();
                        break;
                    case ClosedMainWindowAction.ExitApplication:
                        application.Shutdown(0);
                        break;
                    default:
                        var question = UIHelper.CreateWindow(module, "closemainwindow.xaml", "vm.assistant.rentevia.closemainwindow");
                        question.Owner = window;
                        question.ShowDialog();
                        break;
                }
            }));
        }
    }
}
