namespace Calabash.Common
{
    /// <summary>
    /// The application's local server.
    /// </summary>
    public interface IAppConfigure
    {
        /// <summary>
        /// Port of the local server on 127.0.0.1.
        /// </summary>
        int HttpPort { get; }
    }

    /// <summary>
    /// The version the application reports.
    /// </summary>
    public interface IVersionProvider
    {
        string CoreFileVersion { get; }
    }
}
