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
}
