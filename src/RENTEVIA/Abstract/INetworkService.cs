/*
 * Declares the app's network calls. Cookies are set and read back as one CookieContainer. The Get
 * methods return their DTOs synchronously; the exception is GetdouyinDevice, which returns a Task,
 * while the DouyinDevice property has only a getter. Each Send method takes one DTO and returns
 * void, so a caller gets no result back from a report.
 */
using RENTEVIA.Abstract.NetworkDTO;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace RENTEVIA.Abstract
{
    public interface INetworkService
    {
        void SetCookies(CookieContainer cookie);
        CookieContainer GetCookieContainer();
        DouyinDevice DouyinDevice { get;}
        void UpdateUserStatus();
        /// <summary>
        /// Takes the id as a string and returns a list of Authority DTOs.
        /// </summary>
        List<Authority> GetMyAuthorities(string dormelorId);
        /// <summary>
        /// Returns hook offsets keyed by string.
        /// </summary>
        Dictionary<string, HookOffset> GetHookOffset();
        Notify GetNotifyMessage();
        UpdateInfo GetUpdateVersion();
        UserChargeFlags GetUserChargeFlags();
        RenteviaConfigsFromApi GetRenteviaConfigsFromApi();
        Task<DouyinDevice> GetdouyinDevice();
        void KeepAlive();
        void SendKeepAlive(AliveData data);
        void SendStreamCode(StreamCodeData data);
        void SendReplayDownload(ReplayDownloadData data);
        void SendOpenObs(OpenObsData data);
        void SendTaobaoHD(OpenObsData data);
        void SendTaobao_LiveInfo(TaobaoInfoData data);
        void SendTaobao_Danmu(TaobaoDanmu data);
        void SendImgDownloadInfo(ImgDownloadInfo data);
        void SendDirtyWindow(DirtyWindowData data);
        void SendRENTEVIALoginUserInfo(RENTEVIALoginUserInfo data);
        void SendStartUp(StartUpData data);
        void SendReportLiveinfoForSH_Douyin(LiveInfoForSH_Douyin liveInfoForSH_Douyin);
        void SendReportLiveinfoForSH_Taobao(LiveInfoForSH_Taobao liveInfoForSH_Taobao);
        void SendReportLiveinfoForSH_Kuaishou(LiveInfoForSH_Kuaishou liveInfoForSH_Kuaishou);
        void SendDouyinMobileStreamCode(DouyinMobileStreamCodeData douyinMobileStreamCodeData);
        void SendAppUsedInfo(AppUsedInfo data);
        void SendButtonClickInfo(ButtonClickInfo data);
        /// <summary>
        /// Despite its Get prefix, this returns void and takes only a device key string.
        /// </summary>
        void GetDouyinDeviceInvalid(string deviceKey);
    }
}
