/*
 * A resolution: a friendly name plus an unsigned width and height.
 */
namespace RENTEVIA.Abstract
{
    public interface IResolution
    {
        string FriendName { get; }
        uint Width { get; }
        uint Height { get; }
    }

}
