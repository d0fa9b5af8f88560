namespace Calabash.Common
{
    /// <summary>
    /// A named log writer.
    /// </summary>
    public interface ILogger
    {
        void Info(string message);

        void Error(string message);
    }

    /// <summary>
    /// Hands out loggers by name.
    /// </summary>
    public interface ILoggerProvider
    {
        ILogger GetLogger(string name);
    }
}
