using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Calabash.Common;
using LiveTool.Common;
using LiveTool.Interface.Configure;
using Microsoft.Extensions.Configuration;

namespace LiveTool.UI
{
    /// <summary>
    /// The container as the host builds it: the settings, the host's configure, the storage under
    /// the app-data folder, the local server, and every <see cref="InjectAttribute"/> class of the
    /// named assemblies.
    /// </summary>
    public static class HostContainer
    {
        public static ContainerBuilder Create(IConfiguration configuration, IApplicationHostConfigure configure, string appDataPath, WebSocketServer server, IEnumerable<Assembly> assemblies)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(configuration).As<IConfiguration>();
            builder.RegisterInstance(configure).As<IApplicationHostConfigure>();
            builder.RegisterInstance(server).As<IWebSocketMessageHandlerRegister, IAppConfigure>().ExternallyOwned();
            builder.RegisterInstance(new ApplicationStorage(Path.Combine(appDataPath, "storage.json"))).AsSelf().AsImplementedInterfaces();
            foreach (var type in assemblies.SelectMany(LoadableTypes))
            {
                RegisterInjected(builder, type);
            }
            return builder;
        }

        /// <summary>
        /// The types of an assembly that load here; on a machine without some referenced
        /// assembly (WPF off Windows) the others are still used.
        /// </summary>
        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// A class is registered as itself and as every interface it implements, with the
        /// attribute's lifetime; with a key, also keyed as the attribute's service type. A class
        /// whose interfaces or constructors cannot load is left out.
        /// </summary>
        static void RegisterInjected(ContainerBuilder builder, Type type)
        {
            InjectAttribute inject;
            Type[] interfaces;
            try
            {
                inject = type.GetCustomAttribute<InjectAttribute>();
                if (inject == null || type.IsAbstract)
                    return;
                interfaces = type.GetInterfaces();
                type.GetConstructors().SelectMany(c => c.GetParameters()).Select(p => p.ParameterType).ToList();
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is FileNotFoundException || ex is FileLoadException)
            {
                return;
            }
            var registration = builder.RegisterType(type).AsSelf().As(interfaces);
            if (inject.Key != null)
                registration.Keyed(inject.Key, inject.ServiceType ?? type);
            switch (inject.Lifetime)
            {
                case LifetimeType.Singleton:
                    registration.SingleInstance();
                    break;
                case LifetimeType.Scope:
                    registration.InstancePerLifetimeScope();
                    break;
                default:
                    // Whoever asks for a new one disposes it (a window's view model, when it closes).
                    registration.InstancePerDependency().ExternallyOwned();
                    break;
            }
        }
    }
}
