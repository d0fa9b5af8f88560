using Calabash.UI.Common;

namespace LiveTool.Interface
{
    /// <summary>
    /// The application's module: its resources and the views it creates.
    /// </summary>
    public interface ILiveModule : ICalabashModule
    {
    }

    /// <summary>
    /// Marks a module of the e-commerce assistant.
    /// </summary>
    public interface IECAModule
    {
    }
}
