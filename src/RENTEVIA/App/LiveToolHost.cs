/*
 * Specializes the LiveTool UI host for this app, with Startup as its startup type. The constructor
 * passes everything to the base host and then sets three environment variables to fixed values.
 * Startup(args) only forwards to Run. The override chooses the per-user data folder.
 */
using System;
using System.IO;

using Calabash.Common;
using LiveTool.Interface.Configure;

namespace RENTEVIA.App
{
    public class LiveToolHost : LiveTool.UI.LiveToolHost<Startup>
    {
        public LiveToolHost(IApplicationHostConfigure configure, IStartupController startupController, string[] environment_path, string[] assemblies, int listener_port) : base(configure, startupController, environment_path
            , assemblies, listener_port)
        {
            // These variables apply to the current process only. They are set after the base
            // constructor has run, so that constructor cannot see them.
            Environment.SetEnvironmentVariable("__LIVETOOL__DISABLE_WEB_LOGIN__", "FALSE");
            Environment.SetEnvironmentVariable("__LIVETOOL__DISABLE_CALABASH_DANMU_PROVIDER__", "FALSE");
            Environment.SetEnvironmentVariable("__ENABLED_HOST_VERSION__", "TRUE");
        }
        internal void Startup(string[] args)
        {
            Run(args);
        }

        /// <summary>
        /// Per-user data goes under the roaming AppData folder, in Brightvine\AppId, so here it is
        /// Brightvine\RENTEVIA.
        /// </summary>
        protected override string GetAppDataPath(IApplicationHostConfigure configure)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Brightvine", configure.AppId);
        }
    }
}
