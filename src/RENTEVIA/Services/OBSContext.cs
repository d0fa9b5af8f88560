/*
 * Binds each OBS frontend function the program uses to a delegate field once, in the constructor,
 * after starting the frontend. The delegate types carry interop attributes: bool results marshal
 * as one byte, and string parameters go through the UTF8StringMarshaler custom marshaler. Two of
 * the bindings wrap their callbacks in lambdas to adapt between this class's delegate types and
 * the frontend's. The Ready flag is fixed at construction by polling the frontend's ready check.
 */
using Calabash.Common;
using System;
using System.Runtime.InteropServices;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Singleton holder of delegates bound to the OBS frontend's functions; callers check Ready
    /// first.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    internal class OBSContext
    {
        /// <summary>
        /// Callback type handed to _rentevia_set_obs_init_handler.
        /// </summary>
        internal delegate void obs_init_handler();

        internal delegate void _obs_show_fn();
        internal _obs_show_fn _obs_show;
        internal delegate void _obs_hide_fn();
        internal _obs_hide_fn _obs_hide;
        internal delegate void _obs_save_project_fn();
        internal _obs_save_project_fn _obs_save_project;
        /// <summary>
        /// I1 marshals the bool as a single byte rather than the four-byte default.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _rentevia_set_obs_init_handler_fn(obs_init_handler handler);
        internal _rentevia_set_obs_init_handler_fn _rentevia_set_obs_init_handler;
        /// <summary>
        /// Returns a native pointer to the config, not a managed object.
        /// </summary>
        internal delegate nint _obs_get_profile_config_fn();
        internal _obs_get_profile_config_fn _obs_get_profile_config;
        internal delegate nint _obs_get_global_config_fn();
        internal _obs_get_global_config_fn _obs_get_global_config;
        internal delegate void _obs_enum_profiles_fn(enum_callback callback);
        internal _obs_enum_profiles_fn _obs_enum_profiles;
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_add_profile_fn([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name);
        internal _obs_add_profile_fn _obs_add_profile;
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_change_profile_fn([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name);
        internal _obs_change_profile_fn _obs_change_profile;
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_delete_current_profile_fn();
        internal _obs_delete_current_profile_fn _obs_delete_current_profile;

        /// <summary>
        /// Set once in the constructor and unchanged afterwards.
        /// </summary>
        private readonly bool ready;
        internal bool Ready { get => ready; }

        /// <summary>
        /// How long the loader waits for the running OBS to report ready.
        /// </summary>
        internal static readonly TimeSpan ReadyTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Takes the frontend's functions from the OBS running in this process (the stand-in in
        /// stubs/OBS, started first if none runs). Ready only once OBS reports ready within
        /// ReadyTimeout; otherwise the program goes on without OBS.
        /// </summary>
        public OBSContext()
        {
            OBS.frontend.start();
            _obs_show = OBS.frontend.obs_show;
            _obs_hide = OBS.frontend.obs_hide;
            _obs_save_project = OBS.frontend.obs_save_project;
            // Wrapped in a lambda so that the handler is called through a new closure of the
            // frontend's callback type.
            _rentevia_set_obs_init_handler = handler => OBS.frontend.rentevia_set_obs_init_handler(() => handler());
            _obs_get_profile_config = OBS.frontend.obs_get_profile_config;
            _obs_get_global_config = OBS.frontend.obs_get_global_config;
            // Each profile's name and path are forwarded to the caller's callback.
            _obs_enum_profiles = callback => OBS.frontend.obs_enum_profiles((name, path) => callback(name, path));
            _obs_add_profile = OBS.frontend.obs_add_profile;
            _obs_change_profile = OBS.frontend.obs_change_profile;
            _obs_delete_current_profile = OBS.frontend.obs_delete_current_profile;
            _obs_ready = OBS.frontend.obs_ready;
            // SpinUntil polls _obs_ready until it returns true or ReadyTimeout passes, and gives
            // false on timeout, so the constructor can block for up to ten seconds.
            ready = System.Threading.SpinWait.SpinUntil(() => _obs_ready(), ReadyTimeout);
        }

        /// <summary>
        /// Declared after the constructor but assigned there before the poll reads it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_ready_fn();
        internal _obs_ready_fn _obs_ready;

        /// <summary>
        /// Per-profile callback that takes the name and path as UTF-8 strings and returns a
        /// one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool enum_callback([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string path);
    }
}
