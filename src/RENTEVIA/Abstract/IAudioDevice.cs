namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Check HasDevice and Disabled before changing Muted or Volume.
    /// </summary>
    public interface IAudioDevice
    {
        bool Muted { get; set; }

        bool HasDevice { get; }

        bool Disabled { get; }

        float Volume { get; set; }
    }

    /// <summary>
    /// The desktop audio device (OBS output channel 1).
    /// </summary>
    public interface IDesktopAudioDevice : IAudioDevice
    {
    }

    /// <summary>
    /// The microphone (OBS output channel 3).
    /// </summary>
    public interface IAuxAudioDevice : IAudioDevice
    {
    }
}
