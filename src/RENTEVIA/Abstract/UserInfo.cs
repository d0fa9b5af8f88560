/*
 * Public fields for a user's id, nickname, face URL, phone and first-login flag.
 */
namespace RENTEVIA.Abstract
{
    public class UserInfo
    {
        public string Id;
        public string NickName;
        public string FaceUrl;
        public string Phone;
        public bool IsFirsLogin;
    }
}
