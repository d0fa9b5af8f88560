namespace RENTEVIA.Abstract.Messages
{
    /// <summary>
    /// A stream URL (server) and key fetched from a platform.
    /// </summary>
    public class CommonStreamCode
    {
        public CommonStreamCode()
        {
        }

        public CommonStreamCode(string server, string code)
        {
            Server = server;
            Code = code;
        }

        public string Server { get; }

        public string Code { get; }
    }
}
