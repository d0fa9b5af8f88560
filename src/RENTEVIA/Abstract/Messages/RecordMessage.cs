/*
 * Recording notifications: a login result for a platform with a message, and a session change with
 * its change type and message.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class RecordLoginMessage
    {
        public IRecordPlatform Platform { get; set; }

        public bool IsLogin { get; set; }

        public string Message { get; set; }
    }

    public class RecordMessage
    {
        public IRecordSession Session{ get; set; }

        public ChangedType ChangedType { get; set; }

        public string Message { get; set; }
    }
}
