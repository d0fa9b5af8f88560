namespace Calabash.Common
{
    /// <summary>
    /// Resolves a service from the container.
    /// </summary>
    public interface ICalabashServiceProvider
    {
        T GetService<T>();
    }
}
