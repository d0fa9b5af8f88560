/*
 * Opens the live-room improvement page in an embedded browser, passing the application's local
 * HTTP port in the query, e.g. port 8080 gives "...index.html?port=8080".
 */
using Calabash.Common;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.UI.ViewModels;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.liveroomimprovement")]
    class LiveRoomBeauty : WebBrowserWindow, ILiveRoomBeauty
    {
        public LiveRoomBeauty(IAppConfigure appConfigure)
        {
            this.Url = $"http://update11.liveassist.example:19845/taobaozhushou/imageCreator/index.html?port={appConfigure.HttpPort}";
        }
        private string _url;
        public string Url {
            get {
                return this._url;
            }
            set {
                this._url = value;

                // Raising the change lets a bound browser pick up the new address.
                TriggerPropertyChanged("Url");
            }
        }
    }
}
