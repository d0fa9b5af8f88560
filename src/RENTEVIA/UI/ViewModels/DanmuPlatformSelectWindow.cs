using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Offers the danmu managers of the five platforms; choosing one closes this window and opens
    /// that manager through the toolbox, behind its licence check.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.danmuplatformselectWindow")]
    class DanmuPlatformSelectWindow : ViewModel, IWindowViewModel
    {
        private readonly IToolBoxCommandService toolBoxCommandService;
        private Window window;

        public DanmuPlatformSelectWindow(IToolBoxCommandService toolBoxCommandService)
        {
            this.toolBoxCommandService = toolBoxCommandService;
            this.Open = new CalabashCommand<string>(OnOpen);
        }

        public Window OwnerWindow { set => window = value; }

        /// <summary>
        /// The parameter is the toolbox source id of the manager, e.g. "OpenDyDanmuManager".
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ICommand Open { get; }

        private void OnOpen(string sourceId)
        {
            window?.Close();
            toolBoxCommandService.ExecuteCommand(sourceId);
        }
    }
}
