/*
 * Fetches the user's info, and VIP info for a type string.
 */
namespace RENTEVIA.Abstract
{
    public interface IVipService
    {
        UserInfo GetUserInfo();
        VipInfo GetVipInfo(string vType);
    }
}
