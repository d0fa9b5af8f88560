/*
 * Declares the resize modes the window chrome accepts, and managed versions of the Win32 POINT,
 * RECT, WINDOWPOS, MINMAXINFO and NCCALCSIZE_PARAMS structures. Their fields follow the native
 * field order in sequential layout, so they can be read from memory that window messages point to.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;
using System.Windows.Media;
using Calabash.Util.Win32;
using Brushes = System.Windows.Media.Brushes;
using MSG = Calabash.Util.Win32.MSG;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Calabash.UI.Behaviors
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum CalabashResizeMode
    {
        CanResize,
        HorizontalOnly,
        VerticalOnly,
        NoResize
    }

    internal struct tagPOINT
    {
        public int x;
        public int y;
    }

    internal struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    internal struct tagWINDOWPOS
    {
        public IntPtr hwndInsertAfter;
        public IntPtr hwnd;
        public int x;
        public int y;
        public int cx;
        public int cy;
        /// <summary>
        /// Holds SWP flag bits such as those in SetWindowPosFlags.
        /// </summary>
        public uint flags;
    }

    internal struct tagMINMAXINFO
    {
        public tagPOINT ptReserved;
        public tagPOINT ptMaxSize;
        public tagPOINT ptMaxPosition;
        public tagPOINT ptMinTrackSize;
        public tagPOINT ptMaxTrackSize;
    }

    internal struct tagNCCALCSIZE_PARAMS
    {
        /// <summary>
        /// The native structure holds exactly three rectangles inline, so SizeConst must stay 3 for
        /// the marshalled size to match.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public tagRECT[] rgrc;
        /// <summary>
        /// A pointer to the tagWINDOWPOS, as in the Win32 structure.
        /// </summary>
        public IntPtr lppos;
    }
}
