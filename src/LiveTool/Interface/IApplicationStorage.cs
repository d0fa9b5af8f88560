namespace LiveTool.Interface
{
    /// <summary>
    /// The application's values by section and key, kept under the app-data folder.
    /// </summary>
    public interface IApplicationStorage
    {
        bool GetValue(string section, string key, out string value);

        bool SetValue<T>(string section, string key, T value);
    }
}
