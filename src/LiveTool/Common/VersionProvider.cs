using System;
using System.Diagnostics;
using System.Reflection;
using Calabash.Common;
using LiveTool.Interface.Configure;

namespace LiveTool.Common
{
    /// <summary>
    /// The file version of the core assembly when <c>__ENABLED_HOST_VERSION__</c> is TRUE, else of
    /// the framework's own assembly.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class VersionProvider : IVersionProvider
    {
        public VersionProvider(IApplicationHostConfigure configure)
        {
            var host = bool.TryParse(Environment.GetEnvironmentVariable("__ENABLED_HOST_VERSION__"), out var enabled) && enabled;
            var assembly = host ? Assembly.Load(configure.CoreAssemblyName) : typeof(VersionProvider).Assembly;
            CoreFileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        }

        public string CoreFileVersion { get; }
    }
}
