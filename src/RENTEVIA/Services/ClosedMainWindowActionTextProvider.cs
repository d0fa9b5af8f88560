using Calabash.Common;
using LiveTool.Interface;

namespace RENTEVIA.Services
{
    /// <summary>
    /// The text of each choice in the close question.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ClosedMainWindowActionTextProvider : IClosedMainWindowActionTextProvider
    {
        public string GetText(ClosedMainWindowAction action)
        {
            switch (action)
            {
                case ClosedMainWindowAction.MinimizeToTray:
                    return "最小化到系统托盘";
                case ClosedMainWindowAction.ExitApplication:
                    return "退出程序";
                default:
                    return string.Empty;
            }
        }
    }
}
