using System;
using Calabash.Common;
using Microsoft.Extensions.Configuration;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The links and QQ group shown in the main window, from the App:AppInfo settings; they are
    /// read when the object is built, so it is ready at once.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class AppInfoConfigure : IAppInfoConfigure
    {
        public AppInfoConfigure(IConfiguration configuration)
        {
            var section = configuration.GetSection("App:AppInfo");
            TaobaoLiveDownloadUrl = section["TaobaoLiveDownloadUrl"];
            DouyinDownloadUrl = section["DouyinDownloadUrl"];
            AboutUsUrl = section["AboutUsUrl"];
            HelpUrl = section["HelpUrl"];
            QQ = section["QQ"];
            QQLink = section["QQLink"];
            IsReady = true;
        }

        public string TaobaoLiveDownloadUrl { get; }

        public string DouyinDownloadUrl { get; }

        public string AboutUsUrl { get; }

        public string HelpUrl { get; }

        public string QQ { get; }

        public string QQLink { get; }

        public bool IsReady { get; }

        public event EventHandler Ready;
    }
}
