/*
 * Stream and room types deriving from CommonStreamCode, each holding a live URL and, by type, a
 * success flag and live code or channel, column and account fields; TaobaoStreamCodeFuncOff has no
 * members.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class TaobaoStreamLiveCode : CommonStreamCode
    {
        public bool IsSuccess;
        public string LiveUrl;
        public string LiveCode;
    }

    public class TaobaoLiveRoomUrl : CommonStreamCode
    {
        public string LiveUrl;

    }
    public class TaobaoLiveRoomInfo :CommonStreamCode
    {
        public string LiveUrl;
        public string  TypeCode_Channel ;
        public string  TypeCode_Column;
        public string  accountId;
    }
    public class TaobaoStreamCodeFuncOff
    {

    }
}
