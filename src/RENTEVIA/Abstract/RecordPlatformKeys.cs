/*
 * String keys for two recording platforms, compiled into callers as constants.
 */
namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 录制平台的键值对
    /// </summary>
    public class RecordPlatformKeys
    {
        public const string Douyin = "DouYin";
        public const string Kuaishou = "Kuaishouapp";
    }
}
