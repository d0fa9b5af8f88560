/*
 * A device code for video that adds an int Min and a string resolution.
 */
namespace RENTEVIA.Abstract
{
    public interface IMultiPushVedioCode : IMultiPushDeviceCode
    {
        int Min { get; set; }
        string Resolution { get; set; }
    }
}
