/*
 * Mirrors the mute state and volume of the OBS source on one output channel, which a subclass
 * chooses, as bindable properties. The constructor loads obs.dll, listens for the global
 * channel_change signal and attaches to the channel's current source. Attach reads that source's
 * state and connects its mute and volume signals. Their callbacks update the cached fields and
 * raise change notifications. Setters write straight to OBS and leave the cached values to those
 * callbacks. Without obs.dll nothing is connected and the device stays disabled.
 */
using Calabash.Common;
using Calabash.Util.Win32;
using Calabash.UI;
using RENTEVIA.Abstract;
using RENTEVIA.Services;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using static OBS.libobs;

namespace RENTEVIA.UI.ViewModels
{
    abstract partial class AudioDevice : ViewModel, IAudioDevice
    {
        /// <summary>
        /// Volume as OBS reports it, a multiplier that the Volume property scales by 100.
        /// </summary>
        private float volume;
        private readonly IOBSHelper obs_helper;
        /// <summary>
        /// True while a non-zero source is attached; it gates both setters.
        /// </summary>
        private bool hasDevice;
        private bool audioInput;
        private uint channel;
        /// <summary>
        /// The delegates are held in fields so they stay reachable while native OBS code may invoke
        /// them. They remain null when obs.dll fails to load.
        /// </summary>
        private readonly signal_callback_t mute_changed_cb;
        private readonly signal_callback_t volume_changed_cb;
        private readonly signal_callback_t channel_changed_cb;
        /// <summary>
        /// Starts true and is set by Attach to the opposite of hasDevice, so it stays true without
        /// obs.dll or without a source.
        /// </summary>
        private bool disabled;

        /// <summary>
        /// Both abstract methods are called from the base constructor before the subclass
        /// constructor body runs, so overrides must not rely on subclass state.
        /// </summary>
        protected abstract uint GetChannel();
        protected abstract bool InputOrOut();

        public AudioDevice(ICalabashServiceProvider provider)
        {
            muted = true;
            channel_change_signal = new OBSSignal();
            mute_signal = new OBSSignal();
            volume_signal = new OBSSignal();
            has_obs_module = true;
            disabled = true;

            muted = true;
            volume = 0.0f;

            obs_helper = provider.GetService<IOBSHelper>();
            channel = GetChannel();
            audioInput = InputOrOut();

            // If obs.dll cannot be loaded, the device is left disabled with no signal connections,
            // and Dispose skips disconnecting.
            if (Win32Helper.LoadLibrary("obs.dll") == IntPtr.Zero)
            {
                has_obs_module = false;
                return;
            }

            channel_changed_cb = (data, calldata) => channel_changed_signal_callback_handler(data, calldata);
            mute_changed_cb = (data, calldata) => source_mute_signal_callback_handler(data, calldata);
            volume_changed_cb = (data, calldata) => source_volume_signal_callback_handler(data, calldata);


            // The signal fires for every channel; the handler filters it down to this one.
            channel_change_signal.Connect(obs_get_signal_handler(), "channel_change", channel_changed_cb, IntPtr.Zero);

            // obs_get_output_source returns a referenced source, which is released right after
            // Attach. A zero result means no source, and Attach then marks the device disabled.
            var source = obs_get_output_source(channel);
            Attach(source);
            obs_source_release(source);

        }

        private bool muted;
        private OBSSignal channel_change_signal;
        private OBSSignal mute_signal;
        private OBSSignal volume_signal;
        private readonly bool has_obs_module;

        /// <summary>
        /// Copies a pointer-sized calldata entry into unmanaged scratch memory, reads it back as an
        /// IntPtr and frees the buffer before returning.
        /// </summary>
        private IntPtr get_ptr_from_calldata(IntPtr calldata, string name)
        {
            var buff = Marshal.AllocHGlobal(IntPtr.Size);
            calldata_get_data(calldata, name, buff, IntPtr.Size);

            IntPtr value = Marshal.PtrToStructure<IntPtr>(buff);
            Marshal.FreeHGlobal(buff);
            return value;
        }
        private void channel_changed_signal_callback_handler(IntPtr data, IntPtr calldata)
        {
            // The channel arrives as a pointer-sized integer and is parsed back from its decimal
            // text; for example, a value of 3 gives "3" and then 3u.
            var _channel = uint.Parse(get_ptr_from_calldata(calldata, "channel").ToString());

            if (_channel != GetChannel())
                return;

            // The new source may be zero, which detaches and disables the device.
            var _source = get_ptr_from_calldata(calldata, "source");
            Attach(_source);
        }

        protected IntPtr GetSource()
        {
            // The reference is released before returning, so callers use the pointer without
            // releasing it themselves.
            var source = obs_get_output_source(channel);
            obs_source_release(source);
            return source;
        }

        [Obfuscation(Exclude = true)]
        public bool Muted
        {
            get => muted;
            set
            {
                // The muted field is not written here; the mute signal callback updates it and
                // raises the notification.
                if (hasDevice) obs_source_set_muted(GetSource(), value);
            }
        }

        [Obfuscation(Exclude = true)]
        public bool HasDevice => hasDevice;

        [Obfuscation(Exclude = true)]
        public float Volume
        {
            // OBS volume is scaled for the UI, so 0.5 reads as 50; the setter divides back, so 75
            // sends 0.75.
            get => volume * 100;
            set
            {
                if (hasDevice) obs_source_set_volume(GetSource(), value / 100);
            }
        }

        [Obfuscation(Exclude = true)]
        public bool Disabled
        {
            get
            {
                // When OBS is loaded, reading this property blocks until OBS initialization
                // finishes.
                if (has_obs_module)
                {
                    obs_helper.WaitOBSInit();
                }
                return disabled;
            }
        }

        protected override void Dispose()
        {
            if (has_obs_module)
            {
                channel_change_signal.Disconnect();
                mute_signal.Disconnect();
                volume_signal.Disconnect();
            }
        }

        /// <summary>
        /// Follows the source now on this channel, or none when it is zero: reads its mute and
        /// volume and listens to its mute and volume signals.
        /// </summary>
        private void Attach(IntPtr source)
        {
            // A zero source clears hasDevice and sets disabled, while muted and volume keep their
            // last values.
            hasDevice = source != IntPtr.Zero;
            disabled = !hasDevice;
            if (hasDevice)
            {
                muted = obs_source_muted(source);
                volume = obs_source_get_volume(source);
                var handler = obs_source_get_signal_handler(source);
                mute_signal.Connect(handler, "mute", mute_changed_cb, IntPtr.Zero);
                volume_signal.Connect(handler, "volume", volume_changed_cb, IntPtr.Zero);
            }
            else
            {
                mute_signal.Disconnect();
                volume_signal.Disconnect();
            }
            NotifyAllChanged();
        }

        private void source_mute_signal_callback_handler(IntPtr data, IntPtr calldata)
        {
            // Reads the one-byte muted flag from the signal's calldata.
            muted = get_value_from_calldata<bool>(calldata, "muted");
            NotifyMutedChanged();
        }

        private void source_volume_signal_callback_handler(IntPtr data, IntPtr calldata)
        {
            // OBS passes the volume as a double, which is narrowed to float for the cached field.
            volume = (float)get_value_from_calldata<double>(calldata, "volume");
            NotifyVolumeChanged();
        }

        /// <summary>
        /// Reads one value of its own size (a bool is one byte) from OBS calldata.
        /// </summary>
        private unsafe T get_value_from_calldata<T>(IntPtr calldata, string name) where T : unmanaged
        {
            // The buffer is the value's own stack address, sized by sizeof(T); for a double that
            // is 8 bytes.
            T value = default;
            calldata_get_data(calldata, name, (IntPtr)(&value), sizeof(T));
            return value;
        }

        private void NotifyAllChanged()
        {
            // All three are raised after Attach, because a new source can change all of them at
            // once.
            TriggerPropertyChanged("Volume");
            TriggerPropertyChanged("Muted");
            TriggerPropertyChanged("Disabled");
        }

        private void NotifyVolumeChanged()
        {
            TriggerPropertyChanged("Volume");
        }

        private void NotifyMutedChanged()
        {
            TriggerPropertyChanged("Muted");
        }
    }
}
