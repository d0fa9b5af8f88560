/*
 * TaobaoSecretPara bundles four strings, uid, sid, tpc and a cookie, fixed at construction;
 * UrlCheckResult exposes one get-only validity flag.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class TaobaoSecretPara
    {
        public TaobaoSecretPara(string uid, string sid, string tpc, string cookie)
        {
            UId = uid;
            SId = sid;
            Tpc = tpc;
            Cookie = cookie;
        }

        public string UId { get; }
        public string SId { get; }
        public string Tpc { get; }
        public string Cookie { get; }
    }
    class UrlCheckResult
    {
        public bool IsValidUrl { get;  }
    }
}
