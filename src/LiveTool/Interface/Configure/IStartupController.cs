namespace LiveTool.Interface.Configure
{
    /// <summary>
    /// Receives the start-up progress, in percent.
    /// </summary>
    public interface IStartupController
    {
        void Process(int percent);
    }
}
