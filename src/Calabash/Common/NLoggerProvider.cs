namespace Calabash.Common
{
    /// <summary>
    /// Loggers on NLog; the targets come from NLog's own configuration.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    public class NLoggerProvider : ILoggerProvider
    {
        public ILogger GetLogger(string name)
        {
            return new NLogger(NLog.LogManager.GetLogger(name));
        }

        class NLogger : ILogger
        {
            private readonly NLog.Logger logger;

            internal NLogger(NLog.Logger logger)
            {
                this.logger = logger;
            }

            public void Info(string message) => logger.Info(message);

            public void Error(string message) => logger.Error(message);
        }
    }
}
