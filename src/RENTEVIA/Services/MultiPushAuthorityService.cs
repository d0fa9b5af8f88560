/*
 * Tracks whether the user may use multi-push overall and separately for Douyin and Taobao, and
 * shows an unauthorized-tip window when a check fails. The constructor seeds the three flags from
 * the authority store and VIP info. It then subscribes to AuthorityUpdate messages on the bus, so
 * later changes overwrite the flags and are re-raised through AuthorityChanged. Authority only
 * reads the flags and never refreshes them itself.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using Calabash.UI.Common;
using LiveTool.Interface;
using System.Windows;
using Calabash.UI;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    class MultiPushAuthorityService : IMultiPushAuthorityService
    {
        public bool IsMultiPushAuthority { get => isMultiPushAuthority; }
        public bool IsTaobaoAuthority { get => isTaobaoAuthority; }
        public bool IsDouyinAuthority { get => isDouyinAuthority; }

        bool isMultiPushAuthority;
        bool isDouyinAuthority;
        bool isTaobaoAuthority;

        IAuthority authority;
        readonly IVipService vipService;
        readonly ICalabashModule module;

        public event System.EventHandler<AuthorityUpdate> AuthorityChanged;

        public MultiPushAuthorityService(ILiveModule module, IMessageBus eventEmitter, IAuthority authority, IVipService vipService)
        {
            this.module = module;
            this.authority = authority;
            this.vipService = vipService;
            var auths = this.authority.GetAllAuthorities();

            // A missing key counts as no multi-push authority.
            this.isMultiPushAuthority = auths.ContainsKey(AuthorityKeys.Multipush) ? auths[AuthorityKeys.Multipush] : false;
            // A null VIP record makes the null-conditional comparison false, so the flag is true
            // only with at least one remaining day; 0 days gives false.
            this.isTaobaoAuthority = this.vipService.GetVipInfo("taobao")?.RemainDays > 0 ? true : false;
            this.isDouyinAuthority = this.vipService.GetVipInfo("douyin")?.RemainDays > 0 ? true : false;
            eventEmitter.Subscre<AuthorityUpdate>(OnAuthorityChanged, 9999);
        }

        private void OnAuthorityChanged(AuthorityUpdate authorityUpdate)
        {
            // Only the three keys below change a flag and raise AuthorityChanged, passing the
            // update through unchanged; updates for any other key are ignored.
            if (authorityUpdate.Key == AuthorityKeys.Multipush)
            {
                this.isMultiPushAuthority = authorityUpdate.Value ;
                this.AuthorityChanged?.Invoke(this, authorityUpdate);
            }

            if (authorityUpdate.Key == AuthorityKeys.DouyinStreamCode)
            {
                this.isDouyinAuthority = authorityUpdate.Value;
                this.AuthorityChanged?.Invoke(this, authorityUpdate);
            }

            if (authorityUpdate.Key == AuthorityKeys.TaobaoStreamCode)
            {
                this.isTaobaoAuthority = authorityUpdate.Value;
                this.AuthorityChanged?.Invoke(this, authorityUpdate);
            }
        }

        /// <summary>
        /// Any platform other than DouYin or TaoBao falls back to the general multi-push flag. On
        /// false, the method builds and shows the tip window before returning false; on true, it
        /// returns with no UI.
        /// </summary>
        public bool Authority(WindowStartConfig startconfig = null, MultiPushPlatForm platform = MultiPushPlatForm.None)
        {
            bool ret = platform switch
            {
                MultiPushPlatForm.DouYin => isDouyinAuthority,
                MultiPushPlatForm.TaoBao => isTaobaoAuthority,
                _ => isMultiPushAuthority,
            };
            if (!ret)
            {
                var authorityWindow = UIHelper.CreateWindow(module, "charge/UnauthorizedTipWindow.xaml", "vm.assistant.rentevia.unauthorizedTip");
                var authorityViewModel = authorityWindow.DataContext;
                (authorityViewModel as IUnauthorizedTip).Title = "通知";
                (authorityViewModel as IUnauthorizedTip).AuthVersion = "专业版";

                // Falls back to the application's main window when no start config or owner is
                // given, so CenterOwner has a window to center on.
                authorityWindow.Owner = startconfig?.OwnerWindow ?? Application.Current?.MainWindow;
                authorityWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Overrides the default edition label set above with a platform-specific one.
                if(!ret && platform == MultiPushPlatForm.DouYin)
                {
                    (authorityViewModel as IUnauthorizedTip).AuthVersion = "抖音版";
                }

                if(!ret && platform == MultiPushPlatForm.TaoBao)
                {
                    (authorityViewModel as IUnauthorizedTip).AuthVersion = "淘宝版";
                }

                // A null startconfig makes this comparison false, so the window is modal by
                // default; only an explicit IsModal of false shows it non-modal.
                if (startconfig?.IsModal == false)
                {
                    authorityWindow.Show();
                }
                else
                {
                    authorityWindow.ShowDialog();
                }
            }
            return ret;
        }
    }
}
