namespace Calabash.Platform.Model
{
    /// <summary>
    /// The order must match the model PropertyType, since the numbers are implicit.
    /// </summary>
    public enum PropertyType
    {
        // 直播间
        UserOnline, // 直播间实时在线人数
        UserOnlineTotal, // 直播间累积观看人数
        NobleOnlie, // 贵族在线人数

        // 主播
        FansNumber, // 粉丝数
        GiftScore, // 礼物魅力
        FaceScore, // 颜值魅力
        OtherScore, // 其他魅力

        Other //其他
    }
}
