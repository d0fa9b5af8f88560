/*
 * A frame rate given as num and den, plus a double FPS, a string Value and a display name.
 */
namespace RENTEVIA.Abstract
{
    public interface IVideoFPS
    {
        string Value { get; }
        double FPS { get; }
        uint num { get; }
        uint den { get; }
        string FriendName { get; }
    }

}
