/*
 * Browser view model for checking a multi-push live room; its URL and title raise change
 * notifications when set.
 */
using System.Reflection;

namespace RENTEVIA.UI.ViewModels
{
    class MultiPushCheckLiveRoom: LiveTool.UI.ViewModels.WebBrowser
    {
        private string url;
        private string title;

        [Obfuscation(Exclude = true)]
        public string Url { get => url; set 
            {
                url = value;
                TriggerPropertyChanged(nameof(Url));
            } }

        [Obfuscation(Exclude = true)]
        public string Title { get => title; set 
            {
                title = value;
                TriggerPropertyChanged(nameof(Title));
            } }
    }
}
