// Stand-in for the maker's account server behind INetworkService (sign-in session, entitlements,
// VIP, notices, update info, usage reports), which cannot be had. Every account has paid for
// nothing: each product is listed with no time left (DateTime.MinValue) and no charge flag is set.
// Only a test's own Grant call adds time (or another product id). What the program sends is kept
// in Sent, in order.
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.NetworkDTO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RENTEVIA.Network
{
    [Inject(LifetimeType.Singleton)]
    public class NetworkService : INetworkService
    {
        private static readonly string[] products = { "taobao", "douyin", "kuaishou", "obs", "myData", "multiPush" };
        private readonly ConcurrentDictionary<(string user, string product), DateTime> expiries = new ConcurrentDictionary<(string, string), DateTime>();
        private CookieContainer cookies = new CookieContainer();

        /// <summary>Every report the program sent, in order.</summary>
        public ConcurrentQueue<object> Sent { get; } = new ConcurrentQueue<object>();

        /// <summary>Test side: the user has paid for the product until the given date.</summary>
        public void Grant(string userId, string productId, DateTime expiredDate)
        {
            expiries[(userId, productId)] = expiredDate;
        }

        public List<Authority> GetMyAuthorities(string dormelorId)
        {
            var granted = expiries.Keys.Where(k => k.user == dormelorId).Select(k => k.product);
            return products.Union(granted).Select(p => new Authority
            {
                Id = p,
                ExpiredDate = expiries.TryGetValue((dormelorId, p), out var date) ? date : DateTime.MinValue,
            }).ToList();
        }

        public UserChargeFlags GetUserChargeFlags() => new UserChargeFlags();

        public void SetCookies(CookieContainer cookie) => cookies = cookie;

        public CookieContainer GetCookieContainer() => cookies;

        public DouyinDevice DouyinDevice => null;

        public Task<DouyinDevice> GetdouyinDevice() => Task.FromResult<DouyinDevice>(null);

        public void GetDouyinDeviceInvalid(string deviceKey)
        {
        }

        public void UpdateUserStatus()
        {
        }

        public Dictionary<string, HookOffset> GetHookOffset() => new Dictionary<string, HookOffset>();

        public Notify GetNotifyMessage() => null;

        public UpdateInfo GetUpdateVersion() => null;

        public RenteviaConfigsFromApi GetRenteviaConfigsFromApi() => null;

        public void KeepAlive()
        {
        }

        public void SendKeepAlive(AliveData data) => Sent.Enqueue(data);
        public void SendStreamCode(StreamCodeData data) => Sent.Enqueue(data);
        public void SendReplayDownload(ReplayDownloadData data) => Sent.Enqueue(data);
        public void SendOpenObs(OpenObsData data) => Sent.Enqueue(data);
        public void SendTaobaoHD(OpenObsData data) => Sent.Enqueue(data);
        public void SendTaobao_LiveInfo(TaobaoInfoData data) => Sent.Enqueue(data);
        public void SendTaobao_Danmu(TaobaoDanmu data) => Sent.Enqueue(data);
        public void SendImgDownloadInfo(ImgDownloadInfo data) => Sent.Enqueue(data);
        public void SendDirtyWindow(DirtyWindowData data) => Sent.Enqueue(data);
        public void SendRENTEVIALoginUserInfo(RENTEVIALoginUserInfo data) => Sent.Enqueue(data);
        public void SendStartUp(StartUpData data) => Sent.Enqueue(data);
        public void SendReportLiveinfoForSH_Douyin(LiveInfoForSH_Douyin liveInfoForSH_Douyin) => Sent.Enqueue(liveInfoForSH_Douyin);
        public void SendReportLiveinfoForSH_Taobao(LiveInfoForSH_Taobao liveInfoForSH_Taobao) => Sent.Enqueue(liveInfoForSH_Taobao);
        public void SendReportLiveinfoForSH_Kuaishou(LiveInfoForSH_Kuaishou liveInfoForSH_Kuaishou) => Sent.Enqueue(liveInfoForSH_Kuaishou);
        public void SendDouyinMobileStreamCode(DouyinMobileStreamCodeData douyinMobileStreamCodeData) => Sent.Enqueue(douyinMobileStreamCodeData);
        public void SendAppUsedInfo(AppUsedInfo data) => Sent.Enqueue(data);
        public void SendButtonClickInfo(ButtonClickInfo data) => Sent.Enqueue(data);
    }
}
