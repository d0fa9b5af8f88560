/*
 * Supplies app resources: Global is read once from the "App:Global" configuration section at
 * construction, Personal keeps its default value, and TryLoadPersonal always returns false.
 */
using Calabash.Common;
using LiveTool.Interface;
using LiveTool.Interface.Services;

namespace RENTEVIA.Services
{
    [Inject]
    class AppResourceProvider : IAppResourceProvider
    {
        public AppResourceProvider(IConfigurationHelper configurationHelper)
        {
            this.Global = configurationHelper.GetConfigure("App:Global");
        }

        public IAsyncResource Personal { get; }

        public IResource Global { get; }

        public bool TryLoadPersonal(IResource data)
        {
            return false;
        }
    }
}
