using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// State of the live control panel.
    /// </summary>
    public interface ILiveControllerPanel
    {
        /// <summary>
        /// 视频设置模板列表
        /// </summary>
        IEnumerable<IVideoSettingTemplate> VideoSettingTemplates { get; }

        /// <summary>
        /// 当前使用的视频设置
        /// </summary>
        IVideoSettingTemplate Current { get; set; }

        /// <summary>
        /// 是否可以直播
        /// </summary>
        bool Enable { get; }

        /// <summary>
        /// 音频控制器
        /// </summary>
        IAudioController AudioController { get; }
    }
}
