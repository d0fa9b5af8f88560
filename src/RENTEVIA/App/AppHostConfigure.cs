/*
 * Supplies the host's fixed identity: the single-instance mutex name, the app id, the title and
 * the company string. It also supplies the name of the assembly holding this type, which it reads
 * through reflection at construction.
 */
using System.Reflection;
using LiveTool.Interface.Configure;
namespace RENTEVIA.App
{
    [Obfuscation(Exclude = true)]
    internal class AppHostConfigure : IApplicationHostConfigure
    {
        internal AppHostConfigure()
        {
            ApplicationMutexName = "rentevia_pro.assistant.app";
            AppId = "RENTEVIA";
            CoreAssemblyName = GetType().Assembly.GetName().Name;
        }
        public string ApplicationMutexName { get; }
        public string CoreAssemblyName { get; }
        public string AppId { get; }
        public string AppTitle => "小葫芦电商直播助手";
        public string Company => "Brightvine";
    }
}
