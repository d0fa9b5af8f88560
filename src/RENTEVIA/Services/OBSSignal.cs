/*
 * Tracks a single libobs signal connection. Connect disconnects whatever was stored, saves the new
 * handler, signal, callback and param, then connects them; Disconnect clears the saved values.
 */
using System;
using OBS;

namespace RENTEVIA.Services
{
    class OBSSignal
    {
        nint handler = IntPtr.Zero;
        string signal;
        IntPtr param = IntPtr.Zero;
        /// <summary>
        /// Holding the delegate here keeps it referenced while native code may invoke it.
        /// </summary>
        libobs.signal_callback_t callback;


        internal void Connect(nint handler, string signal, libobs.signal_callback_t callback, nint param)
        {
            Disconnect();
            this.handler = handler;
            this.signal = signal;
            this.callback = callback;
            this.param = param;
            libobs.signal_handler_connect_ref(handler, signal, callback, param);
        }
        internal void Disconnect()
        {
            libobs.signal_handler_disconnect(handler, signal, callback, param);
            handler = IntPtr.Zero;
            signal = null;
            callback = null;
            param = IntPtr.Zero;
        }
    }
}
