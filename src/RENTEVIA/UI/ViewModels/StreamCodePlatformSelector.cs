using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Toolbox "LiveCode": offers the stream code window of each platform that has a service.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.streamCodePlatformSelector")]
    class StreamCodePlatformSelector : ViewModel, IWindowViewModel
    {
        private readonly IEnumerable<IStreamCodeService> streamCodeServices;
        private Window window;

        public StreamCodePlatformSelector(IEnumerable<IStreamCodeService> streamCodeServices)
        {
            this.streamCodeServices = streamCodeServices;
        }

        public Window OwnerWindow { set => window = value; }

        /// <summary>
        /// The parameter names the platform, e.g. "TaoBao".
        /// </summary>
        public ICommand Open => new CalabashCommand(x =>
        {
            var platForm = (MultiPushPlatForm)Enum.Parse(typeof(MultiPushPlatForm), x.ToString());
            streamCodeServices.FirstOrDefault(s => s.PlatForm == platForm)?.OpenStreamCodeWindow(new WindowStartConfig(true, window));
        });
    }
}
