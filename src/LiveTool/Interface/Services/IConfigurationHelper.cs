using Calabash.Common;

namespace LiveTool.Interface.Services
{
    /// <summary>
    /// A settings section as a resource.
    /// </summary>
    public interface IConfigurationHelper
    {
        IResource GetConfigure(string section);
    }

    /// <summary>
    /// A resource that is loaded later.
    /// </summary>
    public interface IAsyncResource
    {
    }

    /// <summary>
    /// The application's global resource from the settings, and the user's own one.
    /// </summary>
    public interface IAppResourceProvider
    {
        IAsyncResource Personal { get; }

        IResource Global { get; }

        bool TryLoadPersonal(IResource data);
    }
}
