/*
 * Controls the OBS instance: it shows and hides the UI, saves the project and waits for init. It
 * also exposes output-active state with a change event, returns the profile config as a native
 * pointer, and reports video-setting updates as a bool.
 */
using System;

namespace RENTEVIA.Abstract
{
    public interface IOBSHelper
    {
        bool Ready { get; }

        void ShowUI();

        void HideUI();

        void SaveProject();

        void WaitOBSInit();

        bool OutputActive { get; }

        event EventHandler OutputActiveChanged;

        nint GetProfileConfig();

        bool UpdateVideoSetting(IVideoSettingTemplate videoSetting);
    }

}
