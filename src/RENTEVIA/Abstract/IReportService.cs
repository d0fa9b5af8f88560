/*
 * Declares usage reports, one Send method per event, plus Start and Stop. Most take strings or the
 * StreamCodeType, ReplayType or DanmuType enums. The SH live-info reports and the app-used report
 * take DTOs. The overloads of SendLiveInfo and SendTaobaoDanmu add a room id, and the danmu
 * overload also adds a connected flag.
 */
using RENTEVIA.Abstract.NetworkDTO;

namespace RENTEVIA.Abstract
{
    public interface IReportService
    {
        void Start();
        void Stop();
        void SendStreamCode(StreamCodeType streamCodeType);
        void SendLiveInfo(string url, string type_Channel, string type_Column);
        void SendLiveInfo(string url, string type_Channel, string type_Column, string roomId);
        void SendReplayDownload(ReplayType replayType);
        void SendOpenObs();
        void SendTaobaoDanmu(DanmuType type);
        void SendTaobaoDanmu(DanmuType type, string RoomId, bool Connected);
        void SendImgDownloadInfo(string imgType);
        void SendDirtyWindow(string showOrClick, string imgType);
        void SendRENTEVIALoginUserInfo();
        void SendStartUp();
        void SendTaobaoHD();
        void SendReportLiveInfoForSH_Douyin(LiveInfoForSH_Douyin liveInfoForSH_Douyin);
        void SendReportLiveInfoForSH_Taobao(LiveInfoForSH_Taobao liveInfoForSH_Taobao);
        void SendReportLiveInfoForSH_Kuaishou(LiveInfoForSH_Kuaishou liveInfoForSH_Kuaishou);
        void SendAppUsedInfo(AppUsedData appUsedData);
        void SendButtonClickInfo(string buttonName);
        void SendDouyinMobileStreamCode(string shareUrl, string type_Channel, string type_Column, string roomId, string roomTitle);
    }
}
