/*
 * View model for a tip shown when a feature is not authorized. It exposes bindable window size,
 * title and version text. Its Charge command comes from ICommonWindowManager.CreateChargeWindow in
 * the constructor, so the view can open the charge window from the tip.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.unauthorizedTip")]
    class UnauthorizedTip : Calabash.UI.ViewModel, IUnauthorizedTip
    {
        double _winHeight;
        double _winWidth;
        string _title;
        string _authVersion;

        readonly ICommonWindowManager commonWindowManager;

        public UnauthorizedTip(ICommonWindowManager commonWindowManager)
        {
            this.commonWindowManager = commonWindowManager;
            // Created once per instance, so every binding to Charge shares the same command
            // object.
            this.Charge = this.commonWindowManager.CreateChargeWindow();
        }

        [Obfuscation(Exclude = true)]
        public double WinHeight
        {
            get => this._winHeight;
            set
            {
                this._winHeight = value;
                this.TriggerPropertyChanged(nameof(this.WinHeight));
            }
        }

        [Obfuscation(Exclude = true)]
        public double WinWidth
        {
            get => this._winWidth;
            set
            {
                this._winWidth = value;
                this.TriggerPropertyChanged(nameof(this.WinWidth));
            }
        }

        [Obfuscation(Exclude = true)]
        public string Title
        {
            get => this._title;
            set
            {
                this._title = value;
                this.TriggerPropertyChanged(nameof(this.Title));
            }
        }

        [Obfuscation(Exclude = true)]
        public string AuthVersion
        {
            get => this._authVersion;
            set
            {
                this._authVersion = value;
                this.TriggerPropertyChanged(nameof(this.AuthVersion));
            }
        }

        /// <summary>
        /// Plain auto-property without change notification, so a value set after the view binds
        /// won't update the view.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Visibility ChargeButtonVisibility { get; set; }

        [Obfuscation(Exclude = true)]
        public ICommand Charge { get; }
    }
}
