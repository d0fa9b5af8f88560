namespace Calabash.Common.Messages
{
    /// <summary>
    /// Published when the user signs out.
    /// </summary>
    public class UserLogout
    {
    }
}
