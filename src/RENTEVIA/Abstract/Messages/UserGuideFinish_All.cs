/*
 * Has no members, so only its type carries meaning.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class UserGuideFinish_All
    {

    }
}
