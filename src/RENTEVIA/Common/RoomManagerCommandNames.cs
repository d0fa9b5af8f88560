/*
 * Command names for the room manager. Each of the six constants equals its own member name, so the
 * identifier and the string match exactly.
 */
namespace RENTEVIA.Common
{
    public static class RoomManagerCommandNames
    {
        public const string RoomManagerEditCode = "RoomManagerEditCode";

        public const string RoomManagerEdit = "RoomManagerEdit";

        public const string RoomManagerAdd = "RoomManagerAdd";

        public const string RoomManagerDelete = "RoomManagerDelete";

        public const string RoomManagerStart = "RoomManagerStart";

        public const string RoomManagerCheckLiveRoom = "RoomManagerCheckLiveRoom";
    }
}
