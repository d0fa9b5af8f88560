/*
 * Three immutable single-value carriers for a replay URL, a save path and a need flag, each set
 * once in its constructor.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class ReplayUrl
    {
        public ReplayUrl(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class ReplaySavePath
    {
        public ReplaySavePath(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class NeedHandler
    {
        public bool Need { get; }

        public NeedHandler(bool need)
        {
            Need = need;
        }
    }
}
