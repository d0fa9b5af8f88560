/*
 * Declares a window message callback that takes a handle, wParam, lParam and a ref handled flag.
 */
using System.Windows.Interop;

namespace Calabash.UI.Common
{
    public delegate void InputMessageHandler(System.IntPtr hwnd, System.IntPtr wParam, System.IntPtr lParam, ref bool handled);
}
