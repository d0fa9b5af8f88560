/*
 * The negative codes from -1 to -8 name failures, and None is -99. Ready is 0, so it is the
 * default value, and the states from 1 to 5 are declared out of numeric order, so compare them by
 * name, not by range.
 */
namespace RENTEVIA.Abstract
{
    public enum MultiPushStreamPushStatus
    {
        None = -99,
        BadPath = -1,
        ConnectFailed = -2,
        InvalidStream = -3,
        OutPutError = -4,
        Disconnected = -5,
        UnSupported = -6,
        NoSpace = -7,
        EncodeError = -8,
        Ready = 0,
        Connecting = 3,
        ReConnect = 4,
        Start = 1,
        Stop = 2,
        Stopping = 5,
    }
}
