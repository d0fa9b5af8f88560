namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Live state of one Douyin user's room, raised by its stream-code session and published on
    /// the message bus; StatusCode 0 means the room is live.
    /// </summary>
    public class DouyinLiveData
    {
        public string UserId { get; set; }
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public string Prompts { get; set; }
    }
}
