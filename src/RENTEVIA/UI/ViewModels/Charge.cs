/*
 * View model for the charge window. The user picks a ChargeType from ChargeTypeCollection, and
 * Confirm builds a payment URL from the network configuration, the vendor code in work-directory
 * storage and a product code, then loads it in the embedded CEF browser and hides the selector.
 * GoBackward, also triggered by a "chooseProductionVersion" message from the page, blanks the
 * browser and shows the selector again. A ChargeGoodsSuccess message on the bus closes the window.
 * The browser's request and load handling comes from IChargeService.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Services;
using LiveTool.UI.ViewModels;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Xilium.CefGlue;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// 充值(VIP)窗口，继承调起CEF网页的类
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.charge")]
    public class Charge : WebBrowserWindow, ICharge
    {
        private readonly IChargeService chargeService;

        /// <summary>
        /// These are the options shown in the selector, taken as-is from
        /// IChargeTypeHelper.ChargeTypeDic at construction.
        /// </summary>
        private readonly IReadOnlyDictionary<ChargeType, string> chargeTypeCollection;

        private readonly IWorkDirectoryStorage workDirectoryStorage;

        private readonly NetWorkConfigure netWorkConfigure;

        private readonly IMessageBus messageBus;

        /// <summary>
        /// Holds the enum's default value until the view sets Current.
        /// </summary>
        private ChargeType current;

        [Obfuscation(Exclude = true)]
        public ICommand Confirm
        {
            // Every get builds a new command that captures the code chosen from Current at that
            // moment. A Current outside the three cases captures an empty string.
            get
            {
                var type = string.Empty;
                switch (this.Current)
                {
                    case ChargeType.MultiPush:
                        type = "V009";
                        break;
                    case ChargeType.Taobao:
                        type = "v006";
                        break;
                    case ChargeType.Douyin:
                        type = "V008";
                        break;
                }
                string typeCode = type;
                // setPayUrl picks its own code from Current again when it runs, so the loaded URL
                // follows Current at execution time, not the captured value.
                return new CalabashCommand(x =>
                {
                    this.setPayUrl(typeCode);
                });
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand GoBackward
        {
            get
            {
                return new CalabashCommand(x =>
                {
                    // When the selector is already showing, the command does nothing, so repeated
                    // back requests are no-ops.
                    if (this.SelectorVisibility == Visibility.Visible)
                    {
                        return;
                    }
                    // Loading an empty URL clears the payment page before the selector is shown
                    // over it.
                    this.browser.GetMainFrame().LoadUrl(string.Empty);
                    this.SelectorVisibility = Visibility.Visible;
                });
            }
        }

        [Obfuscation(Exclude = true)]
        public IReadOnlyDictionary<ChargeType, string> ChargeTypeCollection => this.chargeTypeCollection;

        [Obfuscation(Exclude = true)]
        public ChargeType Current
        {
            get => this.current; set
            {
                this.current = value;
                this.TriggerPropertyChanged("Current");
            }
        }

        private string url;
        [Obfuscation(Exclude = true)]
        public string Url
        {
            get => this.url; set
            {
                this.url = value;
                this.TriggerPropertyChanged("Url");
            }
        }

        private Visibility selectorVisibility;

        [Obfuscation(Exclude = true)]
        public Visibility SelectorVisibility
        {
            get => this.selectorVisibility; set
            {
                this.selectorVisibility = value;
                this.TriggerPropertyChanged("SelectorVisibility");
            }
        }

        /// <summary>
        /// 构造函数，订阅购买成功后关闭充值界面
        /// </summary>
        /// <param name="chargeService"></param>
        /// <param name="chargeTypeHelper"></param>
        /// <param name="workDirectoryStorage"></param>
        /// <param name="netWorkConfigure"></param>
        /// <param name="messageBus"></param>
        public Charge(IChargeService chargeService, IChargeTypeHelper chargeTypeHelper, IWorkDirectoryStorage workDirectoryStorage, NetWorkConfigure netWorkConfigure, IMessageBus messageBus)
        {
            this.chargeService = chargeService;
            this.chargeTypeCollection = chargeTypeHelper.ChargeTypeDic;
            this.workDirectoryStorage = workDirectoryStorage;
            this.netWorkConfigure = netWorkConfigure;
            this.messageBus = messageBus;
            // Closing is marshalled onto the UI dispatcher. The null check makes a success message
            // arriving while no window exists do nothing. 9999 is the priority passed to the bus.
            this.messageBus.Subscre<ChargeGoodsSuccess>(e =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (window != null)
                    {
                        window.Close();
                    }
                });
            }, 9999);

        }

        /// <summary>
        /// Handles messages from the browser process. Only "chooseProductionVersion" is acted on,
        /// by running the same command as the back button; any other name is ignored.
        /// </summary>
        protected override void OnProcessMessage(ProcessMessage msg)
        {
            if (msg.Name == "chooseProductionVersion")
            {
                GoBackward.Execute(null);
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher because it sets bound properties and drives the browser.
        /// Example: with Current = Douyin and a Vendor/Code value of A1, Url becomes Host + Charge
        /// + "V008" + "&amp;agentId=A1". An unmapped Current contributes an empty product code.
        /// </summary>
        private void setPayUrl(string productId)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (this.Current)
                {
                    case ChargeType.MultiPush:
                        productId = "V053";
                        break;
                    case ChargeType.Taobao:
                        productId = "V006";
                        break;
                    case ChargeType.Douyin:
                        productId = "V008";
                        break;
                    default:
                        productId = string.Empty;
                        break;
                }
                this.workDirectoryStorage.GetValue("Vendor", "Code", out var agentId);
                this.Url = netWorkConfigure.Host + netWorkConfigure.Charge + productId + "&agentId=" + agentId;
                this.browser.GetMainFrame().LoadUrl(this.Url);
                // Collapsing the selector reveals the browser beneath it; GoBackward reverses
                // this.
                this.SelectorVisibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// The service's object is cast with as, so a handler of any other type yields null.
        /// </summary>
        protected override CefRequestHandler GetRequestHandler()
        {
            return this.chargeService.GetWebHandler() as CefRequestHandler;
        }

        protected override CefLoadHandler GetLoadHandler()
        {
            var o = this.chargeService.GetLoadHandler() as CefLoadHandler;
            return o;
        }
    }

}
