namespace LiveTool.Interface.Configure
{
    /// <summary>
    /// What the host needs to know of the application it starts.
    /// </summary>
    public interface IApplicationHostConfigure
    {
        /// <summary>
        /// Name of the single-instance mutex; it also prefixes the ShowMainWindow event.
        /// </summary>
        string ApplicationMutexName { get; }

        string CoreAssemblyName { get; }

        string AppId { get; }

        string AppTitle { get; }

        string Company { get; }
    }
}
