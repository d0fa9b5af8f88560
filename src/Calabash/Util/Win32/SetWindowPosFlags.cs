/*
 * Defines flag bits for window positioning, combined with bitwise OR. DrawFrame and FrameChanged
 * share the value 32, and NoOwnerZOrder and NoReposition share 512.
 */
using System;

namespace Calabash.Util.Win32
{
    [Flags]
    public enum SetWindowPosFlags : uint
    {
        AsyncWindowPosition = 16384u,
        DeferErase = 8192u,
        DrawFrame = 32u,
        FrameChanged = 32u,
        HideWindow = 128u,
        NoActivate = 16u,
        NoCopyBits = 256u,
        NoMove = 2u,
        NoOwnerZOrder = 512u,
        NoRedraw = 8u,
        NoReposition = 512u,
        NoSendChanging = 1024u,
        NoSize = 1u,
        NoZOrder = 4u,
        ShowWindow = 64u,
    }
}
