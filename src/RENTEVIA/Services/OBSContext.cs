using Calabash.Common;
using System;
using System.Runtime.InteropServices;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Singleton holder of delegates bound to native OBS functions. Fields stay null until assigned
    /// elsewhere, so callers must check Ready or the delegate first.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    internal class OBSContext
    {
        internal delegate void obs_init_handler();

        internal delegate void _obs_show_fn();
        internal _obs_show_fn _obs_show;
        internal delegate void _obs_hide_fn();
        internal _obs_hide_fn _obs_hide;
        internal delegate void _obs_save_project_fn();
        internal _obs_save_project_fn _obs_save_project;
        /// <summary>
        /// I1 marshals the native return as a one-byte bool instead of the default four-byte BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _rentevia_set_obs_init_handler_fn(obs_init_handler handler);
        internal _rentevia_set_obs_init_handler_fn _rentevia_set_obs_init_handler;
        internal delegate nint _obs_get_profile_config_fn();
        internal _obs_get_profile_config_fn _obs_get_profile_config;
        internal delegate nint _obs_get_global_config_fn();
        internal _obs_get_global_config_fn _obs_get_global_config;
        internal delegate void _obs_enum_profiles_fn(enum_callback callback);
        internal _obs_enum_profiles_fn _obs_enum_profiles;
        /// <summary>
        /// Profile names cross the boundary as UTF-8 through the OBS.libobs custom marshaler, not
        /// as ANSI.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_add_profile_fn([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name);
        internal _obs_add_profile_fn _obs_add_profile;
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_change_profile_fn([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name);
        internal _obs_change_profile_fn _obs_change_profile;
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_delete_current_profile_fn();
        internal _obs_delete_current_profile_fn _obs_delete_current_profile;

        private readonly bool ready;
        internal bool Ready { get => ready; }

        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool _obs_ready_fn();
        internal _obs_ready_fn _obs_ready;

        /// <summary>
        /// Called once per profile with its name and path; its return value goes back to the native
        /// enumerator. The delegate must stay referenced while native code may call it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal delegate bool enum_callback([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string name, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "OBS.libobs+UTF8StringMarshaler")] string path);
    }
}
