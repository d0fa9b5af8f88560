/*
 * Lays out the Win32 MSG structure in sequential order, with the point split into two ints, for
 * marshalling window messages.
 */
using System;
using System.Runtime.InteropServices;

namespace Calabash.Util.Win32
{
    /// <summary>
    /// The Win32 MSG layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        public int pt_x;
        public int pt_y;
    }
}
