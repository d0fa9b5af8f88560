namespace RENTEVIA.Abstract.Messages
{
    /// <summary>
    /// A stream URL and key fetched by a stream-code window, for the room being edited.
    /// </summary>
    public class OneKeyStreamCode
    {
        public string LiveUrl { get; set; }
        public string LiveCode { get; set; }
    }
}
