using Calabash.Common;
using Calabash.UI;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System.Reflection;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Follows the sign-in: filled by UserLoginSuccess, emptied by UserLogout.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    public class LoginUser : ViewModel, IUserInfo
    {
        private string nickName;
        private string faceUrl;

        public LoginUser(IMessageBus messageBus, ICommonWindowManager commonWindowManager)
        {
            Logout = commonWindowManager.UserLogout();
            messageBus.Subscre<UserLoginSuccess>(e => Set(e.Info?.NickName, e.Info?.FaceUrl), 9999);
            messageBus.Subscre<Calabash.Common.Messages.UserLogout>(e => Set(null, null), 9999);
        }

        private void Set(string nickName, string faceUrl)
        {
            this.nickName = nickName;
            this.faceUrl = faceUrl;
            TriggerPropertyChanged(nameof(NickName));
            TriggerPropertyChanged(nameof(FaceUrl));
        }

        [Obfuscation(Exclude = true)]
        public string NickName => nickName;

        [Obfuscation(Exclude = true)]
        public string FaceUrl => faceUrl;

        [Obfuscation(Exclude = true)]
        public ICommand Logout { get; }
    }
}
