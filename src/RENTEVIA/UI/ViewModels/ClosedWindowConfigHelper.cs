/*
 * Keeps the user's remembered close-window action. It loads the value once from the "Exit" section
 * of application storage at construction, and each SetValue call writes it back as the enum's
 * integer text.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using LiveTool.Interface;
using System.Collections.Generic;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.Singleton)]
    class ClosedWindowConfigHelper : IClosedWindowConfigHelper
    {
        IApplicationStorage applicationStorage;
        private readonly Dictionary<ClosedMainWindowAction, string> actions = new Dictionary<ClosedMainWindowAction, string>();
        private readonly string section = "Exit";
        private readonly string key = "exitWindowAction";
        private ClosedMainWindowAction current = ClosedMainWindowAction.None;

        public ClosedWindowConfigHelper(IApplicationStorage applicationStorage)
        {
            this.applicationStorage = applicationStorage;
            applicationStorage.GetValue(section, key, out string exitWindowAction);
            if (!string.IsNullOrEmpty(exitWindowAction))
            {
                // Text that fails to parse leaves value at 0, and 0 is what gets cast; missing or
                // empty text keeps None.
                int.TryParse(exitWindowAction, out int value);
                current = (ClosedMainWindowAction)value;
            }
        }

        public void SetValue(ClosedMainWindowAction value)
        {
            this.current = value;
            // Saved as the integer text that the constructor parses back.
            applicationStorage.SetValue<string>(section, key, ((int)value).ToString());
        }

        public ClosedMainWindowAction Current { get => current; }
    }

}
