/*
 * Reads and sets the action taken when the main window closes.
 */
using LiveTool.Interface;

namespace RENTEVIA.Abstract
{
    public interface IClosedWindowConfigHelper
    {
        void SetValue(ClosedMainWindowAction value);

        ClosedMainWindowAction Current { get; }
    }
}
