namespace LiveTool.Interface.ViewModels
{
    /// <summary>
    /// Marks the view model that asks what closing the main window does.
    /// </summary>
    public interface ICloseMainWindowQuestion
    {
    }
}
