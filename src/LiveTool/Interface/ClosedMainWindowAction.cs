namespace LiveTool.Interface
{
    /// <summary>
    /// What closing the main window does; stored as its integer.
    /// </summary>
    public enum ClosedMainWindowAction
    {
        None = 0,
        MinimizeToTray,
        ExitApplication
    }

    /// <summary>
    /// The text shown for each close action.
    /// </summary>
    public interface IClosedMainWindowActionTextProvider
    {
        string GetText(ClosedMainWindowAction action);
    }
}
