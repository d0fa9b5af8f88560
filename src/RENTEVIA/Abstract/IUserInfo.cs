using System.Windows.Input;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// The signed-in user as the main window shows it, with the command that signs out.
    /// </summary>
    public interface IUserInfo
    {
        string NickName { get; }

        string FaceUrl { get; }

        ICommand Logout { get; }
    }
}
