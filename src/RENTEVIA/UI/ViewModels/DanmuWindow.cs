/*
 * Holds the bindable Url and Title for the floating danmu browser window. DanmuRoom fills both
 * right after creating the window. Url starts at a default page address, which stays in place when
 * the room's platform id is unknown.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.UI.ViewModels;
using System.Reflection;
using System.Windows;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.danmuwindow")]
    class DanmuWindow : WebBrowserWindow, IDanmuWindow
    {
        private string _url = "http://update.live-assistant.example:19845/taobaozhushou/desktopdanmu/";
        private string _title = "";

        [Obfuscation(Exclude = true)]
        public string Url
        {
            get => this._url;
            set
            {
                this._url = value;
                this.TriggerPropertyChanged("Url");
            }
        }

        /// <summary>
        /// Title starts empty until DanmuRoom sets it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Title
        {
            get => this._title;
            set
            {
                this._title = value;
                this.TriggerPropertyChanged("Title");
            }
        }
    }

}
