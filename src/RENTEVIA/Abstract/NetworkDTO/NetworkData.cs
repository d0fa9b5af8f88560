using System;
using System.Collections.Generic;

namespace RENTEVIA.Abstract.NetworkDTO
{
    /// <summary>
    /// One entitlement of the user: the product id ("taobao", "douyin", "multiPush", ...) and
    /// when it runs out.
    /// </summary>
    public class Authority
    {
        public string Id { get; set; }
        public DateTime ExpiredDate { get; set; }
    }

    /// <summary>
    /// Which products the user has ever paid for (V006 Taobao, V008 Douyin, V053 MultiPush).
    /// </summary>
    public class UserChargeFlags
    {
        public bool Charge06 { get; set; }
        public bool Charge08 { get; set; }
        public bool Charge53 { get; set; }
    }

    public class DouyinDevice
    {
    }

    public class HookOffset
    {
    }

    public class Notify
    {
    }

    public class UpdateInfo
    {
    }

    public class RenteviaConfigsFromApi
    {
    }

    /// <summary>
    /// The keep-alive report. CalabashId and Agent are fields: they are filled as out arguments.
    /// </summary>
    public class AliveData
    {
        public string Version { get; set; }
        public UserInfos UserInfo { get; set; }
        public string CalabashId;
        public string Agent;
        public VipStatus VipStatus { get; set; }
        public Right ActualRight { get; set; }
    }

    public class UserInfos
    {
        public string Nickname { get; set; }
        public string UserId { get; set; }
        public string PhoneNum { get; set; }
    }

    public class VipStatus
    {
        public bool TaobaoVip { get; set; }
        public bool DouyinVip { get; set; }
        public bool MultiPushVip { get; set; }
    }

    public class Right
    {
        public string rightName { get; set; }
        public string expireTime { get; set; }
    }

    /// <summary>
    /// The fields every feature report carries.
    /// </summary>
    public class ReportData
    {
        public string CalabashId { get; set; }
        public string UserId { get; set; }
        public string Agent { get; set; }
        public string Version { get; set; }
    }

    public class StreamCodeData : ReportData
    {
        public StreamCodeType Type { get; set; }
    }

    public class TaobaoInfoData : ReportData
    {
        public string Url { get; set; }
        public string LiveRoomTypeCode_Channel { get; set; }
        public string LiveRoomTypeCode_Column { get; set; }
        public string RoomId { get; set; }
    }

    public class ReplayDownloadData : ReportData
    {
        public ReplayType Type { get; set; }
    }

    public class OpenObsData : ReportData
    {
    }

    public class TaobaoDanmu : ReportData
    {
        public DanmuType Type { get; set; }
        public string RoomId { get; set; }
        public bool Connected { get; set; }
    }

    public class AppUsedData
    {
    }

    public class AppUsedInfo : ReportData
    {
        public AppUsedData AppUsedData { get; set; }
        public UserCPUInfo UserCPUInfo { get; set; }
    }

    public class UserCPUInfo
    {
        public string freq { get; set; }
        public string tag { get; set; }
        public string name { get; set; }
        public string vendor { get; set; }
        public List<string> videocontrollers { get; set; }
    }

    public class ButtonClickInfo : ReportData
    {
        public string ButtonName { get; set; }
    }

    public class ImgDownloadInfo : ReportData
    {
        public string ImgType { get; set; }
    }

    public class DirtyWindowData : ReportData
    {
        public string ShowOrClick { get; set; }
        public string ImgType { get; set; }
    }

    public class DouyinMobileStreamCodeData : ReportData
    {
        public string ShareUrl { get; set; }
        public string Type_Channel { get; set; }
        public string Type_Column { get; set; }
        public string RoomId { get; set; }
        public string RoomTitle { get; set; }
    }

    public class RENTEVIALoginUserInfo
    {
        public string CalabashId { get; set; }
        public string UserId { get; set; }
        public string UserPhoneNo { get; set; }
        public string UserName { get; set; }
        public string Vendor { get; set; }
        public bool IsFirstLogin { get; set; }
        public Right right { get; set; }
    }

    public class StartUpData
    {
        public string CalabashId { get; set; }
        public string Version { get; set; }
        public string Agent { get; set; }
    }

    public class LiveInfoForSH_Taobao
    {
        public string accountid { get; set; }
        public string type { get; set; }
    }

    public class LiveInfoForSH_Douyin
    {
    }

    public class LiveInfoForSH_Kuaishou
    {
    }
}
