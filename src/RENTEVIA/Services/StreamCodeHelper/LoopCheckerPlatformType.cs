namespace RENTEVIA.Services.StreamCodeHelper
{

    /// <summary>
    /// 循环检查平台类型
    /// </summary>
    public enum LoopCheckerPlatformType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknow = 0,

        /// <summary>
        /// 淘宝直播
        /// </summary>
        Taobao = 1,

        /// <summary>
        /// 抖音直播
        /// </summary>
        Douyin = 2,

        /// <summary>
        /// 其他
        /// </summary>
        Others = 3
    }
}
