/*
 * Builds a singleton lookup from each close-window action except None to the display text the
 * injected provider returns, for lists that offer those choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Windows;
using Calabash.Common;
using LiveTool.Interface;
using LiveTool.Interface.Services;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.Singleton)]
    class ClosedMainWindowActionHelper
    {
        private readonly Dictionary<ClosedMainWindowAction, string> actions = new Dictionary<ClosedMainWindowAction, string>();
        public ClosedMainWindowActionHelper(IClosedMainWindowActionTextProvider provider)
        {
            // Enum order drives insertion order; None is skipped so it never appears as a
            // selectable choice.
            Enum.GetValues(typeof(ClosedMainWindowAction)).OfType<ClosedMainWindowAction>().ToList().ForEach(p =>
            {
                if (p != ClosedMainWindowAction.None)
                {
                    this.actions.Add(p, provider.GetText(p));
                }
            });
        }

        internal IReadOnlyDictionary<ClosedMainWindowAction, string> Actions
        {
            get
            {
                return this.actions;
            }
        }
    }

}
