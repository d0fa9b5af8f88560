/*
 * Adds nothing to the LiveTool base startup and only passes the configuration through.
 */
using Microsoft.Extensions.Configuration;
namespace RENTEVIA.App
{
    public class Startup : LiveTool.UI.Startup
    {
        public Startup(IConfiguration configuration) : base(configuration)
        {

        }
    }
}
