using System.Windows.Input;

namespace LiveTool.UI.Commands
{
    /// <summary>
    /// Application commands; the host binds them on every window.
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        /// Shows the application's title and version.
        /// </summary>
        public static RoutedUICommand About { get; } = new RoutedUICommand("About", nameof(About), typeof(AppCommands));

        /// <summary>
        /// Opens the URL given as parameter in the default browser.
        /// </summary>
        public static RoutedCommand OpenUrl { get; } = new RoutedCommand(nameof(OpenUrl), typeof(AppCommands));
    }
}
