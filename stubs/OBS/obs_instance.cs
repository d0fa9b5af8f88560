// Stand-in for OBS itself (libobs, its dshow and audio capture plugins and the program's custom
// OBS frontend), which is a host program and whose .NET binding OBS.libobs is not served: the
// state of one OBS running in memory. No video or audio is captured or rendered; sources,
// scenes, settings, signals, profiles and events behave as the callers expect of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBS
{
    internal class obs_object
    {
        internal IntPtr handle;
    }

    internal sealed class obs_data : obs_object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        internal object this[string name] => values.TryGetValue(name, out var v) ? v : defaults.TryGetValue(name, out v) ? v : null;
    }

    internal sealed class config : obs_object
    {
        internal readonly Dictionary<string, string> user = new Dictionary<string, string>();
        internal readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        internal string get(string section, string name)
        {
            var key = section + "/" + name;
            return user.TryGetValue(key, out var v) ? v : defaults.TryGetValue(key, out v) ? v : null;
        }
    }

    internal sealed class signal_handler : obs_object
    {
        internal readonly List<(string signal, libobs.signal_callback_t callback, IntPtr data)> connections =
            new List<(string, libobs.signal_callback_t, IntPtr)>();
    }

    internal sealed class calldata : obs_object
    {
        internal readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();
    }

    internal sealed class properties : obs_object
    {
        internal readonly List<ObsProperty> list = new List<ObsProperty>();
    }

    internal sealed class obs_source : obs_object
    {
        internal string id;
        internal string name;
        internal obs_data settings;
        internal obs_data private_settings;
        internal signal_handler signals;
        internal bool muted;
        internal float volume = 1.0f;
        internal uint width;
        internal uint height;
        /// <summary>
        /// The items of a scene or group; a scene is its own source, so one handle serves both.
        /// </summary>
        internal readonly List<obs_sceneitem> items = new List<obs_sceneitem>();
    }

    internal sealed class obs_sceneitem : obs_object
    {
        internal obs_source scene;
        internal obs_source source;
        internal libobs.obs_transform_info info;
    }

    /// <summary>
    /// One OBS running in memory, with the frontend's profiles, scenes and output channels and the
    /// cameras of the machine it runs on (none until a caller plugs one in).
    /// </summary>
    internal sealed class obs_instance
    {
        internal static obs_instance current;
        private static long next_handle = 0x10000;

        internal readonly object sync = new object();
        private readonly Dictionary<IntPtr, obs_object> objects = new Dictionary<IntPtr, obs_object>();

        internal readonly signal_handler signals;
        internal readonly config global_config;
        internal readonly List<(string name, config config)> profiles = new List<(string, config)>();
        internal string profile;
        internal readonly List<obs_source> scenes = new List<obs_source>();
        internal obs_source current_scene;
        internal readonly obs_source transition;
        internal readonly Dictionary<uint, obs_source> outputs = new Dictionary<uint, obs_source>();
        internal readonly List<(Action<int, IntPtr> callback, IntPtr data)> event_callbacks = new List<(Action<int, IntPtr>, IntPtr)>();
        internal readonly bool ready;
        internal bool visible;
        internal libobs.obs_video_info video = new libobs.obs_video_info
        {
            base_width = 1920, base_height = 1080, output_width = 1920, output_height = 1080, fps_num = 30, fps_den = 1
        };
        internal readonly Dictionary<string, string[]> cameras = new Dictionary<string, string[]>();
        internal readonly string[] input_types = { "dshow_input", "wasapi_input_capture", "wasapi_output_capture" };

        /// <summary>
        /// Starts as a first run does: the profile "未命名", the scene "场景" and, once initialised,
        /// desktop audio on channel 1 and the microphone on channel 3. An OBS that is not ready
        /// never finishes starting.
        /// </summary>
        internal obs_instance(bool ready)
        {
            signals = add(new signal_handler());
            global_config = add(new config());
            profiles.Add(("未命名", add(new config())));
            profile = "未命名";
            current_scene = create("scene", "场景");
            scenes.Add(current_scene);
            transition = create("fade_transition", "淡出");
            this.ready = ready;
            if (ready)
            {
                outputs[1] = create("wasapi_output_capture", "桌面音频");
                outputs[3] = create("wasapi_input_capture", "麦克风/Aux");
            }
        }

        internal T add<T>(T o) where T : obs_object
        {
            o.handle = new IntPtr(Interlocked.Increment(ref next_handle));
            lock (sync)
            {
                objects[o.handle] = o;
            }
            return o;
        }

        internal T get<T>(IntPtr handle) where T : obs_object
        {
            lock (sync)
            {
                return objects.TryGetValue(handle, out var o) ? o as T : null;
            }
        }

        internal void remove(obs_object o)
        {
            lock (sync)
            {
                objects.Remove(o.handle);
            }
        }

        internal List<obs_source> sources()
        {
            lock (sync)
            {
                return objects.Values.OfType<obs_source>().ToList();
            }
        }

        internal obs_source create(string id, string name)
        {
            var source = new obs_source
            {
                id = id,
                name = name,
                settings = add(new obs_data()),
                private_settings = add(new obs_data()),
                signals = add(new signal_handler()),
            };
            return add(source);
        }

        internal config profile_config => profiles.FirstOrDefault(p => p.name == profile).config;

        /// <summary>
        /// Sets the canvas from the current profile, as the frontend does when a profile becomes
        /// current.
        /// </summary>
        internal void load_profile_video()
        {
            var c = profile_config;
            if (uint.TryParse(c.get("Video", "BaseCX"), out var bw) && uint.TryParse(c.get("Video", "BaseCY"), out var bh))
            {
                video.base_width = bw;
                video.base_height = bh;
                video.output_width = uint.TryParse(c.get("Video", "OutputCX"), out var ow) ? ow : bw;
                video.output_height = uint.TryParse(c.get("Video", "OutputCY"), out var oh) ? oh : bh;
            }
        }

        /// <summary>
        /// The dshow plugin's update: the chosen device, if plugged in, is activated at the chosen
        /// resolution (or its first one) and reported in the private setting device_actived.
        /// </summary>
        internal void update_dshow(obs_source source)
        {
            var device = source.settings["video_device_id"] as string;
            var actived = device != null && cameras.ContainsKey(device);
            source.private_settings.defaults["device_actived"] = actived;
            var res = !actived ? "0x0" : Convert.ToInt64(source.settings["res_type"] ?? 0L) == 1 && source.settings["resolution"] is string r ? r : cameras[device][0];
            var wh = res.Split('x');
            source.width = uint.Parse(wh[0]);
            source.height = uint.Parse(wh[1]);
        }

        /// <summary>
        /// Unplugs a camera: its sources lose the device and signal the event whose name the
        /// program handed them in the setting actived_changed_event_name.
        /// </summary>
        internal void unplug_camera(string device)
        {
            List<obs_source> sources;
            lock (sync)
            {
                cameras.Remove(device);
            }
            sources = this.sources().Where(s => s.id == "dshow_input" && s.settings["video_device_id"] as string == device).ToList();
            foreach (var source in sources)
            {
                update_dshow(source);
                if (source.settings["actived_changed_event_name"] is string name)
                {
                    Calabash.Util.Win32.Win32Helper.SetEvent(name);
                }
            }
        }
    }
}
