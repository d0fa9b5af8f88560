using System;
using Calabash.Common;
using Microsoft.Win32;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Starts the program with Windows through the current user's Run key, under the program's name.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class AutoStartupService : IAutoStartupService
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string Name = "RENTEVIA";

        public event EventHandler<bool> AutoStartupChanged;

        public bool IsAutoStartUp
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    return key?.GetValue(Name) != null;
                }
            }
        }

        public void CreateStartup()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(Name, $"\"{Environment.ProcessPath}\"");
            }
            AutoStartupChanged?.Invoke(this, true);
        }

        public void CacelStartup()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.DeleteValue(Name, false);
            }
            AutoStartupChanged?.Invoke(this, false);
        }
    }
}
