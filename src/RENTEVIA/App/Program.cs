/*
 * Entry point. It enforces a single running copy through a named mutex; if a copy already runs,
 * this one signals it to show its main window and exits. Otherwise it builds the native search
 * paths (cef and obs\bin\64bit under the base directory) and the assembly list. It then picks a
 * TCP port and runs the host on this STA thread until it returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Calabash.Common;
using LiveTool.Interface.Common;
using LiveTool.Interface.Configure;
using LiveTool.UI;

namespace RENTEVIA.App
{
    internal class Program
    {
        [STAThread]
        [Obfuscation(Exclude = true)]
        public static void Main(string[] args)
        {
            IApplicationHostConfigure configure = new AppHostConfigure();

            IStartupController startupController = new StartupController();

            // The mutex is never released or disposed. Keeping ownership for the life of the
            // process is what blocks a second copy, so it is kept alive past the host's run.
            var mutex = new Mutex(true, configure.ApplicationMutexName, out var createdNew);
          
            // A second copy calls Process(100) on the startup controller and sets the named event
            // the first copy may be waiting on. If no such event exists, it quits without
            // signalling.
            if (!createdNew)
            {
                startupController.Process(100);

                if (EventWaitHandle.TryOpenExisting(configure.ApplicationMutexName + ".ShowMainWindow",
                    out var eventWaitHandle))
                {
                    eventWaitHandle.Set();
                }

                return;
            }

            var root = AppDomain.CurrentDomain.BaseDirectory;
            var environment_path = new[]
            {
                Path.Combine(root, "cef"),
                Path.Combine(root, "obs", "bin", "64bit")
            };

            var assemblies = new[]
                   {
                typeof(Program).Assembly.GetName().Name
            };
            // Random.Next excludes its upper bound, so the search starts somewhere in
            // 52152..62534. FindNextAvailableTCPPort's result becomes the host's listener port.
            var port = FreePort.FindNextAvailableTCPPort(new Random().Next(52152, 62535));
            var host = new LiveToolHost(configure, startupController, environment_path, assemblies, port);
            host.Startup(args);
            GC.KeepAlive(mutex);
        }
    }
}
