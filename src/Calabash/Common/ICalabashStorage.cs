namespace Calabash.Common
{
    /// <summary>
    /// The framework's key-value store.
    /// </summary>
    public interface ICalabashStorage
    {
    }

    /// <summary>
    /// The store kept in the working folder.
    /// </summary>
    public interface IWorkDirectoryStorage
    {
        bool GetValue(string section, string key, out string value);
    }
}
