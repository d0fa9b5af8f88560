/*
 * UserLoginSuccess carries a UserInfo fixed at construction; UserLoginSuccessBeforeSetCookies has
 * no members.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class UserLoginSuccess
    {
        public UserInfo Info { get;}
        public UserLoginSuccess(UserInfo uInfo )
        {
            Info = uInfo;
        }
    }

    public class UserLoginSuccessBeforeSetCookies
    {

    }

}
