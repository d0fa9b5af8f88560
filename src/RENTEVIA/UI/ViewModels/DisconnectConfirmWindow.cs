/*
 * Dialog view model with two commands. Cancel closes the window passed as the command parameter,
 * and Confirm takes no action in this class.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface;
using LiveTool.Utility;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    class DisconnectConfirmWindow : LiveTool.UI.ViewModels.WebBrowser
    {
        private IMessageBus messageBus;

        public DisconnectConfirmWindow(IMessageBus messageBus)
        {
            this.messageBus = messageBus;
        }

        [Obfuscation(Exclude = true)]
        public ICommand Cancel => new CalabashCommand<Window>(window =>
        {
            window?.Close();
        });

        [Obfuscation(Exclude = true)]
        public ICommand Confirm => new CalabashCommand(x =>
        {

        });

    }
}
