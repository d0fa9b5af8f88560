namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 推流码服务接口
    /// </summary>
    public interface IStreamCodeService
    {
        /// <summary>
        /// 平台
        /// </summary>
        MultiPushPlatForm PlatForm { get; }

        /// <summary>
        /// 打开窗口
        /// </summary>
        /// <param name="windowStartConfig"></param>
        void OpenStreamCodeWindow(WindowStartConfig windowStartConfig);
    }
}
