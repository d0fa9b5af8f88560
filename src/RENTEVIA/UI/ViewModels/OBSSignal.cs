using OBS;
using System;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// Holds one libobs signal connection and keeps the callback delegate referenced so native code
    /// never calls a collected delegate.
    /// </summary>
    class OBSSignal
    {
        IntPtr handler = IntPtr.Zero;
        string signal;
        IntPtr param = IntPtr.Zero;
        libobs.signal_callback_t callback;
        internal void Connect(IntPtr handler, string signal, libobs.signal_callback_t callback, IntPtr param)
        {
            // Any earlier connection is dropped first, so one instance never holds two.
            Disconnect();

            this.handler = handler;
            this.signal = signal;
            this.callback = callback;
            this.param = param;
            libobs.signal_handler_connect_ref(handler, signal, callback, param);
        }
        internal void Disconnect()
        {
            // Also called when nothing is connected yet, with a zero handler and null signal.
            libobs.signal_handler_disconnect(handler, signal, callback, param);
            handler = IntPtr.Zero;
            signal = null;
            callback = null;
            param = IntPtr.Zero;
        }
    }
}
