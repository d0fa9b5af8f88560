/*
 * Immutable carrier of a single bitrate value set at construction.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class MultiPushVideoCodeMessage
    {
        public int Bitrate { get; }
        public MultiPushVideoCodeMessage(int bitrate)
        {
            Bitrate = bitrate;
        }

    }
}
