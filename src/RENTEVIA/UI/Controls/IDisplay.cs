/*
 * Positions and sizes a display with unsigned values, returns the preview offset and size as
 * Vector2, and sets the cursor from an int.
 */
using System;
using System.Numerics;
using System.Windows.Interop;
using System.Windows;

namespace RENTEVIA.UI.Controls
{
    interface IDisplay
    {
        void SetPostion(UInt32 cx, UInt32 cy);
        void SetSize(UInt32 width, UInt32 height);

        Vector2 GetPreviewOffset();

        Vector2 GetPreviewSize();

        void SetCursor(int target);
    }
}
