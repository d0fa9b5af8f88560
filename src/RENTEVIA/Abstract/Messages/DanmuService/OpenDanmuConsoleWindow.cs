namespace RENTEVIA.Abstract.Messages.DanmuService
{
    /// <summary>
    /// Opens the danmu console page (Taobao sign-in, Pinduoduo room link) at Url.
    /// </summary>
    public class OpenDanmuConsoleWindow
    {
        public OpenDanmuConsoleWindow(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    /// <summary>
    /// The Pinduoduo room id the console page found.
    /// </summary>
    public class DanmuServiceRoomId
    {
        public string RoomId;
    }
}
