// Stand-in for the program's custom OBS frontend (its exported functions, which OBSContext takes,
// and the obs-frontend-api functions that obs_frontend_api forwards to), over the OBS running in
// memory (obs_instance). Its window is a flag; the project has no file beyond memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OBS
{
    internal static class frontend
    {
        private const int STREAMING_STARTING = 0, STREAMING_STARTED = 1, STREAMING_STOPPING = 2, STREAMING_STOPPED = 3, SCENE_CHANGED = 8;

        private static obs_instance obs => obs_instance.current;

        /// <summary>
        /// Starts a new OBS in this process in place of any running one; obs.dll then counts as
        /// loaded. One that is not ready never finishes starting.
        /// </summary>
        internal static obs_instance launch(bool ready = true)
        {
            obs_instance.current = new obs_instance(ready);
            Calabash.Util.Win32.Win32Helper.ServeLibrary("obs.dll", new IntPtr(0x0b5));
            return obs_instance.current;
        }

        /// <summary>
        /// The running OBS, started first if there is none.
        /// </summary>
        internal static obs_instance start() => obs_instance.current ?? launch();

        internal static bool obs_ready() => obs.ready;
        internal static void obs_show() => obs.visible = true;
        internal static void obs_hide() => obs.visible = false;

        internal static void obs_save_project()
        {
        }

        /// <summary>
        /// The handler is called once, on OBS's own thread, when OBS has finished starting.
        /// </summary>
        internal static bool rentevia_set_obs_init_handler(Action handler)
        {
            if (obs.ready)
            {
                Task.Run(handler);
            }
            return true;
        }

        internal static IntPtr obs_get_profile_config()
        {
            lock (obs.sync) return obs.profile_config.handle;
        }

        internal static IntPtr obs_get_global_config() => obs.global_config.handle;

        internal static void obs_enum_profiles(Func<string, string, bool> callback)
        {
            List<(string name, config config)> profiles;
            lock (obs.sync) profiles = obs.profiles.ToList();
            foreach (var p in profiles)
            {
                if (!callback(p.name, "profiles/" + p.name)) break;
            }
        }

        /// <summary>
        /// A new profile becomes the current one.
        /// </summary>
        internal static bool obs_add_profile(string name)
        {
            lock (obs.sync)
            {
                if (obs.profiles.Any(p => p.name == name)) return false;
                obs.profiles.Add((name, obs.add(new config())));
                obs.profile = name;
                return true;
            }
        }

        internal static bool obs_change_profile(string name)
        {
            lock (obs.sync)
            {
                if (!obs.profiles.Any(p => p.name == name)) return false;
                obs.profile = name;
                obs.load_profile_video();
                return true;
            }
        }

        /// <summary>
        /// The last profile is never deleted; afterwards the first one is current.
        /// </summary>
        internal static bool obs_delete_current_profile()
        {
            lock (obs.sync)
            {
                if (obs.profiles.Count < 2) return false;
                obs.profiles.RemoveAll(p => p.name == obs.profile);
                return obs_change_profile(obs.profiles[0].name);
            }
        }

        internal static void obs_frontend_add_event_callback(Action<int, IntPtr> callback, IntPtr private_data)
        {
            lock (obs.sync) obs.event_callbacks.Add((callback, private_data));
        }

        internal static IntPtr obs_frontend_get_current_scene()
        {
            lock (obs.sync) return obs.current_scene.handle;
        }

        internal static IntPtr obs_frontend_get_current_transition() => obs.transition.handle;

        /// <summary>
        /// OBS side: the user picks another scene, and the frontend reports the change.
        /// </summary>
        internal static void set_current_scene(obs_source scene)
        {
            lock (obs.sync) obs.current_scene = scene;
            emit(SCENE_CHANGED);
        }

        internal static void obs_frontend_streaming_start()
        {
            emit(STREAMING_STARTING);
            emit(STREAMING_STARTED);
        }

        internal static void obs_frontend_streaming_stop()
        {
            emit(STREAMING_STOPPING);
            emit(STREAMING_STOPPED);
        }

        private static void emit(int frontend_event)
        {
            List<(Action<int, IntPtr> callback, IntPtr data)> callbacks;
            lock (obs.sync) callbacks = obs.event_callbacks.ToList();
            foreach (var c in callbacks) c.callback(frontend_event, c.data);
        }
    }
}
