using System;
using System.Windows;
using System.Windows.Threading;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using LiveTool.Interface;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Shows a message in a small window (view toast.xaml) that closes itself after the options'
    /// time; the options are its DataContext and the message its title.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class CalabashToastHelper : ICalabashToastHelper
    {
        private readonly ICalabashModule module;

        public CalabashToastHelper(ILiveModule liveModule)
        {
            this.module = liveModule;
        }

        public void ShowToast(string msg, CalabashToastOptions options = null)
        {
            ShowToast(null, msg, options);
        }

        public void ShowToast(Window owner, string msg, CalabashToastOptions options = null)
        {
            options = options ?? new CalabashToastOptions();
            var window = UIHelper.CreateWindow(module, "toast.xaml");
            window.DataContext = options;
            window.Title = msg;
            window.Width = options.Width;
            window.Height = options.Height;
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = owner.Left + (owner.ActualWidth - options.Width) / 2;
                window.Top = owner.Top + options.Margin.Top + options.VerticalOffset;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(options.Time) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                window.Close();
            };
            window.Closed += (s, e) => timer.Stop();
            window.Show();
            timer.Start();
        }
    }
}
