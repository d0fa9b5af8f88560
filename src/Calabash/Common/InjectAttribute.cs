using System;

namespace Calabash.Common
{
    /// <summary>
    /// Marks a class for the container: it is registered as itself and as every interface it
    /// implements, with the given lifetime; with a key it is also registered under that key as
    /// <see cref="ServiceType"/>. The bare form is a singleton.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class InjectAttribute : Attribute
    {
        public InjectAttribute(LifetimeType lifetime = LifetimeType.Singleton, Type serviceType = null, string key = null, string name = null)
        {
            Lifetime = lifetime;
            ServiceType = serviceType;
            Key = key;
            Name = name;
        }

        public LifetimeType Lifetime { get; }

        public Type ServiceType { get; }

        public string Key { get; }

        public string Name { get; }
    }
}
