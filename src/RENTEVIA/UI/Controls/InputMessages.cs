namespace RENTEVIA.UI.Controls
{
    using System;

    /// <summary>
    /// Same shape as a window message callback: window handle, wParam and lParam.
    /// </summary>
    internal delegate void InputMessageHandler(IntPtr hwnd, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Values are consecutive message ids, not bits; compare by equality, since 513 | 514 gives
    /// 515, which is WM_LBUTTONDBLCLK.
    /// </summary>
    [Flags]
    internal enum MouseInputMessage
    {
        WM_MOUSEMOVE = 512, // 0x00000200
        WM_LBUTTONDOWN = 513, // 0x00000201
        WM_LBUTTONUP = 514, // 0x00000202
        WM_LBUTTONDBLCLK = 515, // 0x00000203
        WM_RBUTTONDOWN = 516, // 0x00000204
        WM_RBUTTONUP = 517, // 0x00000205
        WM_RBUTTONDBLCLK = 518, // 0x00000206
        WM_MBUTTONDOWN = 519, // 0x00000207
        WM_MBUTTONUP = 520, // 0x00000208
        WM_MBUTTONDBLCLK = 521, // 0x00000209
        WM_MOUSEWHEEL = 522, // 0x0000020A
        WM_XBUTTONDOWN = 523, // 0x0000020B
        WM_XBUTTONUP = 524, // 0x0000020C
        WM_XBUTTONDBLCLK = 525, // 0x0000020D
        WM_MOUSEHWHEEL = 526, // 0x0000020E
        /// <summary>
        /// Alias of WM_MOUSEHWHEEL; both are 526 and mark the end of the mouse range.
        /// </summary>
        WM_MOUSELAST = 526, // 0x0000020E
    }

    [Flags]
    internal enum KeyboardInputMessage
    {
        /// <summary>
        /// WM_KEYFIRST equals WM_KEYDOWN (256), and WM_KEYLAST equals WM_UNICHAR (265).
        /// </summary>
        WM_KEYFIRST = 256, // 0x00000100
        WM_KEYDOWN = 256, // 0x00000100
        WM_KEYUP = 257, // 0x00000101
        WM_CHAR = 258, // 0x00000102
        WM_DEADCHAR = 259, // 0x00000103
        WM_SYSKEYDOWN = 260, // 0x00000104
        WM_SYSKEYUP = 261, // 0x00000105
        WM_SYSCHAR = 262, // 0x00000106
        WM_SYSDEADCHAR = 263, // 0x00000107
        WM_UNICHAR = 265, // 0x00000109
        WM_KEYLAST = 265, // 0x00000109
        UNICODE_NOCHAR = 65535, // 0x0000FFFF
    }
}
