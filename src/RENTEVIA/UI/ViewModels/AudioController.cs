/*
 * Holds the desktop and auxiliary audio devices supplied by the container and exposes them
 * unchanged as read-only properties; nothing is created, switched or released here.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using System.Reflection;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Each requesting dependency gets its own instance, so consumers never share one controller.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class AudioController : ViewModel, IAudioController
    {
        private IAudioDevice deskAudioDevice;
        private IAudioDevice auxAudioDevice;

        public AudioController(IDesktopAudioDevice desktopAudioDevice, IAuxAudioDevice auxAudioDevice)
        {
            this.deskAudioDevice = desktopAudioDevice;
            this.auxAudioDevice = auxAudioDevice;
        }
        [Obfuscation(Exclude = true)]
        public IAudioDevice DesktopAudioDevice
        {
            get
            {
                return deskAudioDevice;
            }
        }

        [Obfuscation(Exclude = true)]
        public IAudioDevice AuxAudioDevice
        {
            get
            {
                return auxAudioDevice;
            }
        }
    }
}
