namespace RENTEVIA.Abstract
{
    /// <summary>
    /// The audio side of the codec settings; it has only the shared device code fields.
    /// </summary>
    public interface IMultiPushAudioCode : IMultiPushDeviceCode
    {
    }
}
