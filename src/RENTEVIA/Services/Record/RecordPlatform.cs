using Calabash.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// Douyin rooms: live.douyin.com/{id}, read without a login.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class DouyinRecordPlatform : IRecordPlatform
    {
        public DouyinRecordPlatform(IRecordLive live, IRecordSessionProvider sessionProvider)
        {
            Live = live;
            Live.Platform = this;
            SessionProvider = sessionProvider;
            SessionProvider.Platform = this;
        }

        public string Key => RecordPlatformKeys.Douyin;

        public string Name => "抖音";

        public string Host => "live.douyin.com";

        public int RefType => 0;

        public IRecordLive Live { get; }

        public IRecordLogin Login => null;

        public IRecordSessionProvider SessionProvider { get; }
    }

    /// <summary>
    /// Kuaishou rooms: live.kuaishou.com/u/{id}; the pages answer only a signed-in browser, so
    /// they are read with the cookies of the login window.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class KuaishouRecordPlatform : IRecordPlatform
    {
        public KuaishouRecordPlatform(IRecordLive live, IRecordSessionProvider sessionProvider, IRecordLogin login)
        {
            Live = live;
            Live.Platform = this;
            SessionProvider = sessionProvider;
            SessionProvider.Platform = this;
            Login = login;
            Login.Platform = this;
        }

        public string Key => RecordPlatformKeys.Kuaishou;

        public string Name => "快手";

        public string Host => "live.kuaishou.com";

        public int RefType => 1;

        public IRecordLive Live { get; }

        public IRecordLogin Login { get; }

        public IRecordSessionProvider SessionProvider { get; }
    }
}
