/*
 * Holds one user's uid, account id, nickname and phone number, which can be set only through the
 * constructor because every setter is private. The constructor overwrites the empty-string
 * initializers with whatever it receives, null included.
 */
namespace RENTEVIA.Abstract
{
    public class DouyinUserInfo
    {
        public string UID { get; private set; } = "";
        /// <summary>
        /// 账户ID
        /// </summary>
        public string AccountID { get; private set; } = "";
        // 昵称
        public string NickName { get; private set; } = "";
        // 电话号码
        public string PhoneNumber { get; private set; } = "";

        public DouyinUserInfo(string uid, string account_id, string nick_name, string phone_number)
        {
        UID = uid;
        AccountID = account_id;
        NickName = nick_name;
            PhoneNumber = phone_number;
        }

    }
}
