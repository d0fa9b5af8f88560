namespace RENTEVIA.Abstract.Messages
{
    /// <summary>
    /// Why a Kuaishou open-API call failed, for the stream code window to show.
    /// </summary>
    public class KuaishouErrorInfo
    {
        public KuaishouErrorInfo(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
