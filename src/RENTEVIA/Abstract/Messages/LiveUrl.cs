/*
 * Internal immutable wrapper carrying one URL string, set once at construction.
 */
namespace RENTEVIA.Abstract.Messages
{
    class LiveUrl
    {
        public LiveUrl(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
