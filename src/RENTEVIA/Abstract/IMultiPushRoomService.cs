/*
 * Sends string commands, with the room defaulting to null, and answers room and push-status
 * checks; both IsStart flags default to true.
 */
namespace RENTEVIA.Abstract
{
    public interface IMultiPushRoomService
    {
        void Send(string cmd, IMultiPushRoom room = null);
        bool ExistActionRoom();
        bool IsStart(MultiPushStreamPushStatus status, bool withConnectingStatus = true, bool withStoppingStatus = true);
    }
}
