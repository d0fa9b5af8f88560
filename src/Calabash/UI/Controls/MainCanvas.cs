/*
 * Declares an internal window message callback with no handled flag.
 */
using System;

namespace Calabash.UI.Controls
{
    internal delegate void InputMessageHandler(IntPtr hwnd, IntPtr wParam, IntPtr lParam);
}
