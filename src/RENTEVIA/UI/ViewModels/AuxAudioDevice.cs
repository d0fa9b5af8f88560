/*
 * Audio device view model tied to fixed output channel 3 and marked as an input. It is registered
 * with a singleton lifetime.
 */
using Calabash.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.Singleton)]
    class AuxAudioDevice : AudioDevice, IAuxAudioDevice
    {
        public AuxAudioDevice(ICalabashServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        protected override uint GetChannel()
        {
            return 3;
        }

        protected override bool InputOrOut()
        {
            return true;
        }
    }
}
