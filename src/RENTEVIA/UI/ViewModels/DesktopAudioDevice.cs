/*
 * Audio device view model tied to fixed output channel 1 and marked as not an input. It is
 * registered with a singleton lifetime.
 */
using Calabash.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.Singleton)]
    class DesktopAudioDevice : AudioDevice, IDesktopAudioDevice
    {
        public DesktopAudioDevice(ICalabashServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override uint GetChannel()
        {
            return 1;
        }

        protected override bool InputOrOut()
        {
            return false;
        }
    }
}
