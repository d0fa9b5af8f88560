using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Calabash.Common;
using Calabash.Common.Messages;
using LiveTool.UI.ViewModels;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using RENTEVIA.Network;
using RENTEVIA.Services;
using RENTEVIA.UI.ViewModels;
using Xilium.CefGlue;
using Xunit;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// Sign-in, entitlements, VIP, purchase and usage reports (J2, J3, J18) through the program's
    /// container and the backend stand-in, which grants nothing unless a test calls Grant.
    /// </summary>
    public class AccountTests : IDisposable
    {
        private readonly HostFixture host = new HostFixture();
        private readonly NetworkService backend;
        private readonly IMessageBus bus;
        private readonly IAuthority authority;
        private readonly IVipService vip;

        public AccountTests()
        {
            backend = host.Resolve<NetworkService>();
            bus = host.Resolve<IMessageBus>();
            // Created at start, before any sign-in, as the main window's chain does.
            authority = host.Resolve<IAuthority>();
            vip = host.Resolve<IVipService>();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private static AuthorityKeys[] AllKeys => Enum.GetValues(typeof(AuthorityKeys)).Cast<AuthorityKeys>().ToArray();

        private void Login(string userId)
        {
            bus.Publish(new UserLoginSuccess(new UserInfo { Id = userId, NickName = "n" + userId }));
        }

        /// <summary>
        /// A page in the stand-in engine with the given request handler.
        /// </summary>
        private sealed class AccountPage : WebBrowser
        {
            private readonly CefRequestHandler handler;

            public AccountPage(CefRequestHandler handler)
            {
                this.handler = handler;
            }

            protected override CefRequestHandler GetRequestHandler() => handler;
        }

        [Fact]
        public void NothingGrantedGivesNoKeyAfterLogin()
        {
            Login("u1");

            Assert.All(AllKeys, k => Assert.False(authority.GetFunctionAuthorityByKey(k)));
            Assert.All(AllKeys, k => Assert.False(authority.GetTheAuthorityByKey(k)));
            Assert.True(vip.GetVipInfo("multiPush").RemainDays <= 0);
        }

        [Fact]
        public void MultiPushGrantsEveryKeyOnlyBeforeItsExpiry()
        {
            backend.Grant("u1", "multiPush", DateTime.Now.AddDays(3));
            backend.Grant("u2", "multiPush", DateTime.Now.AddMinutes(-1));

            Login("u2");
            Assert.All(AllKeys, k => Assert.False(authority.GetFunctionAuthorityByKey(k)));

            Login("u1");
            Assert.All(AllKeys, k => Assert.True(authority.GetFunctionAuthorityByKey(k)));
        }

        [Fact]
        public void PlatformGrantGivesOnlyItsOwnKeys()
        {
            backend.Grant("u1", "douyin", DateTime.Now.AddDays(1));
            backend.Grant("u1", "taobao", DateTime.Now.AddDays(-1));
            Login("u1");

            Assert.True(authority.GetFunctionAuthorityByKey(AuthorityKeys.DouyinDanmu));
            Assert.True(authority.GetFunctionAuthorityByKey(AuthorityKeys.DouyinStreamCode));
            Assert.False(authority.GetFunctionAuthorityByKey(AuthorityKeys.TaobaoDanmu));
            Assert.False(authority.GetFunctionAuthorityByKey(AuthorityKeys.KuaishouDanmu));
            Assert.False(authority.GetFunctionAuthorityByKey(AuthorityKeys.Multipush));
        }

        [Fact]
        public void LogoutTurnsEveryKeyOffAndTheNextUserInheritsNoVip()
        {
            backend.Grant("u1", "multiPush", DateTime.Now.AddDays(3));
            Login("u1");

            bus.Publish(new UserLogout());
            Assert.All(AllKeys, k => Assert.False(authority.GetFunctionAuthorityByKey(k)));

            Login("u2");
            Assert.All(AllKeys, k => Assert.False(authority.GetFunctionAuthorityByKey(k)));
            Assert.True(vip.GetVipInfo("multiPush").RemainDays <= 0);
        }

        [Fact]
        public void VipRemainingDaysComeFromTheGrantedExpiry()
        {
            var expiry = DateTime.Now.AddDays(10).AddHours(1);
            backend.Grant("u1", "taobao", expiry);
            VipUpdate update = null;
            bus.Subscre<VipUpdate>(e => update = e.VipInfo.VipType == "taobao" ? e : update, 0);
            Login("u1");

            Assert.Equal(10, vip.GetVipInfo("taobao").RemainDays);
            Assert.Equal(expiry, vip.GetVipInfo("taobao").ExpireTime);
            Assert.Equal(10, update.VipInfo.RemainDays);
            Assert.True(vip.GetVipInfo("douyin").RemainDays <= 0);
            Assert.Null(vip.GetVipInfo("unknown"));
        }

        /// <summary>
        /// The sign-in page's answer goes through the project's own handler and filter; the
        /// page's cookies reach the backend before UserLoginSuccess; the start-up, login and
        /// keep-alive reports reach the backend.
        /// </summary>
        [Fact]
        public void LoginPageAnswerSignsInAndReportsReachTheBackend()
        {
            host.Resolve<IReportService>();
            Assert.Single(backend.Sent.OfType<StartUpData>());

            var signedIn = new ManualResetEventSlim();
            UserInfo user = null;
            bus.Subscre<UserLoginSuccess>(e => { user = e.Info; signedIn.Set(); }, 10000);
            var before = 0;
            bus.Subscre<UserLoginSuccessBeforeSetCookies>(e => before++, 0);
            var needLogin = 0;
            bus.Subscre<NeedLogin>(e => needLogin++, 0);

            var shown = host.Resolve<IUserInfo>();
            var web = (LoginWeb)host.Resolve<ILoginWeb>();
            var config = host.Resolve<NetWorkConfigure>();
            Assert.Equal(config.Host + config.RenteviaLogin, web.Url);
            var browser = web.CreateBrowser(web.Url);
            CefCookieManager.GetGlobal(null).SetCookie(web.Url, new CefCookie { Name = "session", Value = "s1", Path = "/" });

            // The page itself and another site's answer sign nobody in.
            browser.Deliver(web.Url, Encoding.UTF8.GetBytes("<html><body>login</body></html>"), isNavigation: true);
            browser.Deliver("http://other.invalid/login/user", Encoding.UTF8.GetBytes("{\"Id\":\"x\"}"));
            // An answer without a user asks for a new sign-in.
            browser.Deliver(web.Url + "/user", Encoding.UTF8.GetBytes("{\"Id\":null}"));
            Assert.False(signedIn.IsSet);
            Assert.Equal(1, needLogin);

            var body = "{\"Id\":\"u7\",\"NickName\":\"主播\",\"Phone\":\"123\"}";
            var passed = browser.Deliver(web.Url + "/user", Encoding.UTF8.GetBytes(body), bufferSize: 8);
            Assert.Equal(body, Encoding.UTF8.GetString(passed));
            Assert.True(signedIn.Wait(5000));
            Assert.Equal(1, before);
            Assert.Equal("u7", user.Id);
            Assert.Equal("主播", shown.NickName);
            Assert.Equal("s1", backend.GetCookieContainer().GetCookies(new Uri(web.Url))["session"].Value);
            Assert.Same(user, vip.GetUserInfo());

            var login = Assert.Single(backend.Sent.OfType<RENTEVIALoginUserInfo>());
            Assert.Equal("u7", login.UserId);
            Assert.Equal("free", login.right.rightName);
            Assert.Equal(backend.Sent.OfType<StartUpData>().Single().CalabashId, login.CalabashId);
            Assert.False(string.IsNullOrEmpty(login.CalabashId));
            Assert.True(SpinWait.SpinUntil(() => backend.Sent.OfType<AliveData>().Any(), 5000));
            var alive = backend.Sent.OfType<AliveData>().First();
            Assert.Equal("u7", alive.UserInfo.UserId);
            Assert.False(alive.VipStatus.MultiPushVip);

            // Feature reports go out once the keep-alive has run.
            host.Resolve<IReportService>().SendTaobaoDanmu(DanmuType.Douyin, "r1", true);
            var danmu = Assert.Single(backend.Sent.OfType<TaobaoDanmu>());
            Assert.Equal("u7", danmu.UserId);
            Assert.Equal("r1", danmu.RoomId);

            // The Taobao HD client, at a path of the test's own, is opened and reported.
            var client = Path.Combine(host.AppDataPath, "hdclient.sh");
            File.WriteAllText(client, "#!/bin/sh\n");
            File.SetUnixFileMode(client, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            host.Configuration["App:TaobaoHdClient"] = client;
            Assert.True(host.Resolve<ITaobaoHdClientService>().OpenHdClient());
            Assert.Equal("u7", Assert.Single(backend.Sent.OfType<OpenObsData>()).UserId);

            // After a logout the keep-alive's next pass still reports.
            bus.Publish(new UserLogout());
            host.Resolve<IReportService>().Start();
            Assert.True(SpinWait.SpinUntil(() => backend.Sent.OfType<AliveData>().Count() == 2, 5000));
        }

        /// <summary>
        /// The charge page's success answer refetches the entitlements: what the backend now
        /// holds is granted, with no new sign-in. Other charge pages refresh nothing.
        /// </summary>
        [Fact]
        public void ChargeSuccessPageRefreshesTheEntitlements()
        {
            var bought = 0;
            bus.Subscre<ChargeGoodsSuccess>(e => bought++, 0);
            Login("u1");
            var charge = host.Resolve<IChargeService>();
            var browser = new AccountPage(charge.GetWebHandler() as CefRequestHandler).CreateBrowser("about:blank");
            backend.Grant("u1", "multiPush", DateTime.Now.AddDays(30));

            browser.Deliver("http://localhost/store/pay?productId=V053&agentId=", Encoding.UTF8.GetBytes("<html/>"), isNavigation: true);
            browser.Deliver("http://localhost/store/success/redirect", Encoding.UTF8.GetBytes("<html/>"), isNavigation: true);
            Assert.Equal(0, bought);
            Assert.False(authority.GetFunctionAuthorityByKey(AuthorityKeys.Multipush));

            browser.Deliver("http://localhost/store/success?order=1", Encoding.UTF8.GetBytes("<html>ok</html>"), isNavigation: true);
            Assert.Equal(1, bought);
            Assert.All(AllKeys, k => Assert.True(authority.GetFunctionAuthorityByKey(k)));
            Assert.True(vip.GetVipInfo("multiPush").RemainDays >= 29);
        }

        /// <summary>
        /// The main window's links come from the shipped App:AppInfo settings and are ready at once.
        /// </summary>
        [Fact]
        public void AppInfoComesFromTheShippedSettings()
        {
            var info = host.Resolve<IAppInfoConfigure>();

            Assert.True(info.IsReady);
            Assert.False(string.IsNullOrEmpty(info.HelpUrl));
            Assert.Equal(host.Configuration["App:AppInfo:HelpUrl"], info.HelpUrl);
            Assert.Equal(host.Configuration["App:AppInfo:AboutUsUrl"], info.AboutUsUrl);
            Assert.Equal(host.Configuration["App:AppInfo:TaobaoLiveDownloadUrl"], info.TaobaoLiveDownloadUrl);
            Assert.Equal(host.Configuration["App:AppInfo:DouyinDownloadUrl"], info.DouyinDownloadUrl);
        }
    }
}
