/*
 * A video-setting template bundles a bitrate, an FPS and a resolution under a key; the provider
 * enumerates the templates and names a vertical and a horizontal default.
 */
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IVideoSettingTemplate
    {
        string Key { get; }
        uint VideoBitrate { get; }
        IVideoFPS VideoFPS { get; }
        IResolution Resolution { get; }
    }


    public interface IVideoSettingTemplateProvider : IEnumerable<IVideoSettingTemplate>
    {
        IVideoSettingTemplate Vertical_Default { get; }
        IVideoSettingTemplate Horizontal_Default { get; }
    }
}
