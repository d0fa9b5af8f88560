using Autofac;
using Calabash.Common;
using Calabash.UI.Common;
using LiveTool.Interface.Services;
using Microsoft.Extensions.Configuration;

namespace LiveTool.Common
{
    /// <summary>
    /// Services from the container.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class CalabashServiceProvider : ICalabashServiceProvider
    {
        private readonly ILifetimeScope scope;

        public CalabashServiceProvider(ILifetimeScope scope)
        {
            this.scope = scope;
        }

        public T GetService<T>() => scope.Resolve<T>();
    }

    /// <summary>
    /// View models from the container, by the key of their <see cref="InjectAttribute"/>.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ViewModelFactory : IViewModelFactory
    {
        private readonly ILifetimeScope scope;

        public ViewModelFactory(ILifetimeScope scope)
        {
            this.scope = scope;
        }

        public IViewModel Create(string key) => scope.ResolveKeyed<IViewModel>(key);
    }

    /// <summary>
    /// A settings section bound to a <see cref="Resource"/>; a missing section gives an empty one.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ConfigurationHelper : IConfigurationHelper
    {
        private readonly IConfiguration configuration;

        public ConfigurationHelper(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public IResource GetConfigure(string section)
        {
            return configuration.GetSection(section).Get<Resource>(null) ?? new Resource();
        }
    }
}
