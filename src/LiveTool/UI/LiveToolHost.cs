using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.Common;
using LiveTool.Interface;
using LiveTool.Interface.Configure;
using LiveTool.UI.Commands;
using Microsoft.Extensions.Configuration;

namespace LiveTool.UI
{
    /// <summary>
    /// The WPF application the host runs.
    /// </summary>
    public class CalabashApplication : Application, ICalabashApplication
    {
    }

    /// <summary>
    /// Starts the application: settings, container, local server, resources, commands, the main
    /// window and the tray icon, then runs it until it shuts down.
    /// </summary>
    public class LiveToolHost<TStartup> where TStartup : Startup
    {
        private readonly IApplicationHostConfigure configure;
        private readonly IStartupController startupController;
        private readonly string[] environmentPath;
        private readonly string[] assemblies;
        private readonly int port;

        public LiveToolHost(IApplicationHostConfigure configure, IStartupController startupController, string[] environmentPath, string[] assemblies, int port)
        {
            this.configure = configure;
            this.startupController = startupController;
            this.environmentPath = environmentPath;
            this.assemblies = assemblies;
            this.port = port;
        }

        /// <summary>
        /// The folder of the application's stored values.
        /// </summary>
        protected virtual string GetAppDataPath(IApplicationHostConfigure configure)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), configure.Company, configure.AppId);
        }

        public void Run(string[] args)
        {
            Environment.SetEnvironmentVariable("PATH", string.Join(Path.PathSeparator.ToString(), environmentPath.Append(Environment.GetEnvironmentVariable("PATH"))));
            startupController.Process(10);

            var configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", true).Build();
            var startup = (TStartup)Activator.CreateInstance(typeof(TStartup), configuration);
            var appDataPath = GetAppDataPath(configure);
            Directory.CreateDirectory(appDataPath);

            using (var server = new WebSocketServer(port))
            {
                server.Start();
                var application = new CalabashApplication { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                var loaded = assemblies.Select(Assembly.Load).ToList();
                var builder = HostContainer.Create(startup.Configuration, configure, appDataPath, server, loaded);
                builder.RegisterInstance(application).As<ICalabashApplication>().ExternallyOwned();
                using (var container = builder.Build())
                {
                    startupController.Process(30);
                    UIHelper.ViewModelFactory = container.Resolve<IViewModelFactory>();
                    foreach (var dictionary in container.Resolve<IEnumerable<IResourceDictionaryProvider>>().SelectMany(p => p.Resources).Distinct())
                    {
                        application.Resources.MergedDictionaries.Add(dictionary);
                    }
                    BindCommands(container, application, loaded);
                    startupController.Process(50);

                    // The socket handlers register themselves under their business key; nothing
                    // else creates them.
                    container.Resolve<IEnumerable<IWebSocketMessageHandler>>();
                    startupController.Process(70);

                    var module = container.Resolve<ILiveModule>();
                    var mainWindow = UIHelper.CreateWindow(module, "MainWindow.xaml", "vm.assistant.rentevia.mainwindow");
                    application.MainWindow = mainWindow;
                    using (var tray = CreateTrayIcon(module, mainWindow))
                    using (var showMainWindow = new EventWaitHandle(false, EventResetMode.AutoReset, configure.ApplicationMutexName + ".ShowMainWindow"))
                    {
                        ThreadPool.RegisterWaitForSingleObject(showMainWindow, (s, timedOut) => application.Dispatcher.Invoke(() => Activate(mainWindow)), null, Timeout.Infinite, false);
                        startupController.Process(100);
                        mainWindow.Show();
                        application.Run();
                    }
                }
            }
        }

        /// <summary>
        /// Binds every consumer's command names, the static commands tagged with
        /// <see cref="PropertyNameAttribute"/> and the <see cref="AppCommands"/> on every window;
        /// each named command is also an application resource under its name.
        /// </summary>
        private void BindCommands(IContainer container, Application application, IEnumerable<Assembly> loaded)
        {
            var pipeLine = container.Resolve<ICommandPipeLine>();
            foreach (var consumer in container.Resolve<IEnumerable<ICommandConsumer>>())
            {
                foreach (var name in consumer.CommandNames)
                {
                    var command = pipeLine.Regist(name);
                    application.Resources[name] = command;
                    CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(command, consumer.Executed, consumer.CanExecute));
                }
            }
            foreach (var property in loaded.SelectMany(HostContainer.LoadableTypes).SelectMany(t => t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(p => p.PropertyType == typeof(RoutedUICommand) && p.CanWrite))
            {
                var name = property.GetCustomAttribute<PropertyNameAttribute>()?.Name;
                if (name != null)
                    property.SetValue(null, pipeLine.Regist(name));
            }
            var version = container.Resolve<IVersionProvider>().CoreFileVersion;
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(AppCommands.About,
                (s, e) => MessageBox.Show(s as Window, $"{configure.AppTitle} {version}", configure.AppTitle)));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(AppCommands.OpenUrl,
                (s, e) => Process.Start(new ProcessStartInfo(e.Parameter as string) { UseShellExecute = true })));
        }

        /// <summary>
        /// The tray icon: its menu is the view <c>NotifyIcon.xaml</c> (a ContextMenu) on the tray
        /// view model, opened by a right click; a double click brings the main window forward.
        /// </summary>
        private System.Windows.Forms.NotifyIcon CreateTrayIcon(ILiveModule module, Window mainWindow)
        {
            var menu = (ContextMenu)module.CreateUIElement("NotifyIcon.xaml");
            menu.DataContext = UIHelper.ViewModelFactory.Create("vm.assistant.rentevia.notifyicon");
            var tray = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath),
                Text = configure.AppTitle,
                Visible = true
            };
            tray.MouseUp += (s, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    menu.IsOpen = true;
            };
            tray.DoubleClick += (s, e) => Activate(mainWindow);
            return tray;
        }

        private static void Activate(Window window)
        {
            window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
        }
    }
}
