using Calabash.Common;
using LiveTool.Interface.Configure;
using Microsoft.Extensions.Configuration;

namespace LiveTool.UI
{
    /// <summary>
    /// The settings the host starts the application with.
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }
    }

    /// <summary>
    /// Writes the start-up progress to the log.
    /// </summary>
    public class StartupController : IStartupController
    {
        private readonly ILogger logger = new NLoggerProvider().GetLogger("Startup");

        public void Process(int percent)
        {
            logger.Info($"Startup {percent}%");
        }
    }
}
