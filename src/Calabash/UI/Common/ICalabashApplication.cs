namespace Calabash.UI.Common
{
    /// <summary>
    /// The running application.
    /// </summary>
    public interface ICalabashApplication
    {
        void Shutdown(int exitCode);
    }
}
