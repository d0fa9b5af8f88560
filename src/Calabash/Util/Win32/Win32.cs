/*
 * Wraps kernel32 library loading and event calls so they run on any platform. On Windows each call
 * goes to the native function; elsewhere events are EventWaitHandles stored by name and given
 * handle numbers counted up from one. Registrations made through ServeLibrary take priority over
 * real library loading on every platform. CreateEvent must come before ResetEvent and
 * WaitForSingleObject, because only handles it returned are known to the managed table; SetEvent
 * looks up its event by name instead.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;

namespace Calabash.Util.Win32
{
    /// <summary>
    /// Calls into kernel32. Where kernel32 cannot be had, LoadLibrary answers zero as for a
    /// missing library, and events are kept as managed wait handles under their names.
    /// </summary>
    public static class Win32Helper
    {
        /// <summary>
        /// Name-to-event table used off Windows; an unnamed event gets a fresh GUID key, so two
        /// unnamed creations never share one.
        /// </summary>
        private static readonly ConcurrentDictionary<string, EventWaitHandle> named_events = new ConcurrentDictionary<string, EventWaitHandle>();
        /// <summary>
        /// Handle-to-event table; several handles may point at one named event.
        /// </summary>
        private static readonly ConcurrentDictionary<IntPtr, EventWaitHandle> managed_events = new ConcurrentDictionary<IntPtr, EventWaitHandle>();
        /// <summary>
        /// Interlocked.Increment makes the first handle 1, so IntPtr.Zero is never handed out for
        /// an event.
        /// </summary>
        private static long next_handle;

        [DllImport("kernel32", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeLoadLibrary(string fileName);

        [DllImport("kernel32", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NativeCreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        [DllImport("kernel32", EntryPoint = "ResetEvent", SetLastError = true)]
        private static extern bool NativeResetEvent(IntPtr handle);

        [DllImport("kernel32", EntryPoint = "SetEvent", SetLastError = true)]
        private static extern bool NativeSetEvent(IntPtr handle);

        [DllImport("kernel32", EntryPoint = "WaitForSingleObject", SetLastError = true)]
        private static extern uint NativeWaitForSingleObject(IntPtr handle, uint milliseconds);

        private static bool HasKernel32 => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        /// <summary>
        /// The comparer is case-insensitive, so registering "A.dll" also answers "a.DLL".
        /// </summary>
        private static readonly ConcurrentDictionary<string, IntPtr> served_libraries = new ConcurrentDictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Marks <paramref name="fileName"/> as served by a managed stand-in in this process
        /// (stubs/), so LoadLibrary answers it with <paramref name="handle"/>.
        /// </summary>
        public static void ServeLibrary(string fileName, IntPtr handle)
        {
            served_libraries[fileName] = handle;
        }

        public static IntPtr LoadLibrary(string fileName)
        {
            // Registrations are checked first, even on Windows, and override the real library.
            if (served_libraries.TryGetValue(fileName, out var handle))
                return handle;
            // Off Windows, an unregistered name yields IntPtr.Zero, the same value LoadLibraryW
            // returns on failure.
            return HasKernel32 ? NativeLoadLibrary(fileName) : IntPtr.Zero;
        }

        public static IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name)
        {
            if (HasKernel32)
                return NativeCreateEvent(eventAttributes, manualReset, initialState, name);
            // GetOrAdd reuses an existing name, so initialState and manualReset apply only when
            // the event is first created.
            var wait_handle = named_events.GetOrAdd(name ?? Guid.NewGuid().ToString(),
                _ => new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset));
            // Every call gets a new handle number, even for an existing name.
            var handle = new IntPtr(Interlocked.Increment(ref next_handle));
            managed_events[handle] = wait_handle;
            return handle;
        }

        public static bool ResetEvent(IntPtr handle)
        {
            if (HasKernel32)
                return NativeResetEvent(handle);
            return managed_events.TryGetValue(handle, out var wait_handle) && wait_handle.Reset();
        }

        /// <summary>
        /// Signals the event created under <paramref name="name"/>, as another process would.
        /// </summary>
        public static bool SetEvent(string name)
        {
            if (HasKernel32)
            {
                // Opens or creates the named event, then signals it; a failed create yields false.
                var handle = NativeCreateEvent(IntPtr.Zero, false, false, name);
                return handle != IntPtr.Zero && NativeSetEvent(handle);
            }
            return named_events.TryGetValue(name, out var wait_handle) && wait_handle.Set();
        }

        public static uint WaitForSingleObject(IntPtr handle, uint milliseconds)
        {
            if (HasKernel32)
                return NativeWaitForSingleObject(handle, milliseconds);
            // An unknown handle answers uint.MaxValue, the WAIT_FAILED code.
            if (!managed_events.TryGetValue(handle, out var wait_handle))
                return uint.MaxValue;
            // uint.MaxValue means wait forever; larger values are capped at int.MaxValue, so
            // 3000000000 becomes 2147483647 ms.
            var timeout = milliseconds == uint.MaxValue ? Timeout.Infinite : (int)Math.Min(milliseconds, int.MaxValue);
            // 0 means signaled and 0x102 means timed out, matching WAIT_OBJECT_0 and WAIT_TIMEOUT.
            return wait_handle.WaitOne(timeout) ? 0u : 0x102u;
        }
    }
}
