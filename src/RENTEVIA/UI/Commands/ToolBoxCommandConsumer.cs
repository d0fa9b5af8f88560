/*
 * Binds the "ToolBox_Open" command to a handler that forwards a tool id to the toolbox command
 * service. The parameter may be a tool configuration, whose SourceId is used, or a plain string
 * id; any other parameter is ignored.
 */
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using System.Windows.Input;

namespace RENTEVIA.UI.Commands
{
    /// <summary>
    /// <see cref="ToolBoxCommands"/>
    /// </summary>
    [Calabash.Common.Inject]
    class ToolBoxCommandConsumer : LiveTool.Common.CommandConsumer
    {
        readonly ICalabashModule module;
        IMessageBoxHelper messageBoxHelper;
        readonly Calabash.Common.IMessageBus messageBus;
        readonly Calabash.Common.ILogger logger;
        readonly IToolBoxCommandService toolBoxCommandService;
        public ToolBoxCommandConsumer(
            LiveTool.Interface.ILiveModule liveModule,
            Calabash.Common.IMessageBus messageBus,
            IMessageBoxHelper messageBoxHelper,
            Calabash.Common.ILoggerProvider loggerProvider,
            IToolBoxCommandService toolBoxCommandService)
        {
            module = liveModule;
            this.messageBoxHelper = messageBoxHelper;
            this.messageBus = messageBus;
            this.toolBoxCommandService = toolBoxCommandService;
            logger = loggerProvider.GetLogger("ToolBox");
        }

        protected override void Setup()
        {
            // Same name as the PropertyName attribute on ToolBoxCommands.ToolBoxOpen.
            this.Add("ToolBox_Open", OnToolBoxOpen, null);
        }

        void OnToolBoxOpen(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is IMoreToolConfigure moreToolConfigure)
            {
                toolBoxCommandService.ExecuteCommand(moreToolConfigure.SourceId);
            }
            // Checked with a separate if rather than else, but no parameter can be both types, so
            // at most one execution happens per invocation.
            if (e.Parameter is string id)
            {
                toolBoxCommandService.ExecuteCommand(id);
            }
        }
    }

    /// <summary>
    /// 系统大工具的命令
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ToolBoxCommands
    {
        /// <summary>
        /// The PropertyName attribute gives this command the "ToolBox_Open" name that the
        /// consumer's Setup registers.
        /// </summary>
        [Calabash.Common.PropertyName("ToolBox_Open")]
        public static RoutedUICommand ToolBoxOpen { get; set; }
    }
}
