/*
 * Backs the dialog shown when the main window is closed. It lists the actions from the shared
 * helper and defaults the selection to MinimizeToTray. On OK it can remember the choice, then
 * either shuts the application down or hides the main window. OK and Cancel are routed commands
 * bound at the Window class level, so the dialog's buttons reach these handlers through whichever
 * window raises them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Calabash.Common;
using Calabash.UI;
using LiveTool.Interface;
using LiveTool.Interface.ViewModels;
using System.Windows;
using System.Windows.Input;
using Calabash.UI.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.closemainwindow")]
    class ExitWindow : ViewModel, ICloseMainWindowQuestion
    {
        private readonly ICalabashApplication application;
        private IClosedWindowConfigHelper closedWindowConfigHelper;

        public ExitWindow(ClosedMainWindowActionHelper helper, ICalabashApplication application, IClosedWindowConfigHelper closedWindowConfigHelper)
        {
            this.application = application;
            this.OK = new RoutedUICommand();
            this.Cancel = new RoutedUICommand();
            this.Actions = helper.Actions;
            this.Action = ClosedMainWindowAction.MinimizeToTray;
            // Class-level bindings apply to every Window, and the sender is the window that raised
            // the command, which each handler casts and closes.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(OK, OKHandler));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(this.Cancel, CancelHandler));
            this.closedWindowConfigHelper = closedWindowConfigHelper;
        }

        private void OKHandler(object sender, ExecutedRoutedEventArgs e)
        {
            var isExit = this.Action == ClosedMainWindowAction.ExitApplication;
            // Only a checked Remember persists the choice; otherwise the selection applies just
            // this once.
            if (Remember)
            {
                closedWindowConfigHelper.SetValue(this.Action);
            }

            (sender as Window).Close();
            // Exit code 0 ends the application; any other action only hides the main window,
            // leaving the process running.
            if (isExit)
            {
                this.application.Shutdown(0);
            }
            else
            {
                Application.Current.MainWindow.Hide();
            }
        }
        private void CancelHandler(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as Window).Close();
        }

        [Obfuscation(Exclude = true)]
        public bool Remember { get; set; }
        [Obfuscation(Exclude = true)]
        public ICommand OK { get; }
        [Obfuscation(Exclude = true)]
        public ICommand Cancel { get; }

        [Obfuscation(Exclude = true)]
        public IReadOnlyDictionary<ClosedMainWindowAction, string> Actions { get; }
        [Obfuscation(Exclude = true)]
        public ClosedMainWindowAction Action { get; set; }
    }

}
