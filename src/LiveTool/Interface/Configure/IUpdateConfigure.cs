using System.Drawing;

namespace LiveTool.Interface.Configure
{
    /// <summary>
    /// Where updates and the log upload go, and the size of the logger window.
    /// </summary>
    public interface IUpdateConfigure
    {
        string Url { get; }

        string LoggerUrl { get; }

        Size LoggerWindowSize { get; }
    }
}
