// Stand-in for the OBS.libobs binding of libobs (not served): the called functions, structs and
// delegates, working on the OBS running in memory (obs_instance). Handles are keys of that OBS's
// objects; a scene's handle is also its source's. References are not counted: objects live as
// long as their OBS, so the release functions do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace OBS
{
    public struct Vector2
    {
        public float x;
        public float y;
    }

    public static class libobs
    {
        public struct vec4
        {
            public float x, y, z, w;
        }

        public struct matrix4
        {
            public vec4 x, y, z, t;
        }

        public enum obs_bounds_type
        {
            OBS_BOUNDS_NONE,
            OBS_BOUNDS_STRETCH,
            OBS_BOUNDS_SCALE_INNER,
        }

        public struct obs_video_info
        {
            public uint fps_num;
            public uint fps_den;
            public uint base_width;
            public uint base_height;
            public uint output_width;
            public uint output_height;
        }

        public struct obs_transform_info
        {
            public Vector2 pos;
            public float rot;
            public Vector2 scale;
            public uint alignment;
            public obs_bounds_type bounds_type;
            public uint bounds_alignment;
            public Vector2 bounds;
        }

        public delegate void signal_callback_t(IntPtr data, IntPtr calldata);
        public delegate bool enum_proc_handler(IntPtr data, IntPtr scene);
        public delegate bool sceneitem_enum_callback(IntPtr scene, IntPtr item, IntPtr param);

        private static obs_instance obs => obs_instance.current;
        private static T get<T>(IntPtr handle) where T : obs_object => obs?.get<T>(handle);

        #region config
        public static bool config_has_user_value(IntPtr config, string section, string name)
        {
            var c = get<config>(config);
            lock (obs.sync) return c != null && c.user.ContainsKey(section + "/" + name);
        }

        public static string config_get_string(IntPtr config, string section, string name)
        {
            var c = get<config>(config);
            if (c == null) return null;
            lock (obs.sync) return c.get(section, name);
        }

        public static bool config_get_bool(IntPtr config, string section, string name)
        {
            var v = config_get_string(config, section, name);
            return v == "true" || v == "1";
        }

        private static void config_set(IntPtr config, string section, string name, object value, bool user)
        {
            var c = get<config>(config);
            if (c == null) return;
            lock (obs.sync) (user ? c.user : c.defaults)[section + "/" + name] = value is bool b ? (b ? "true" : "false") : value.ToString();
        }

        public static void config_set_string(IntPtr config, string section, string name, string value) => config_set(config, section, name, value, true);
        public static void config_set_bool(IntPtr config, string section, string name, bool value) => config_set(config, section, name, value, true);
        public static void config_set_default_bool(IntPtr config, string section, string name, bool value) => config_set(config, section, name, value, false);
        public static void config_set_uint(IntPtr config, string section, string name, ulong value) => config_set(config, section, name, value, true);
        public static void config_set_default_uint(IntPtr config, string section, string name, ulong value) => config_set(config, section, name, value, false);

        /// <summary>
        /// The configs of the OBS in memory have no file; saving keeps them as they are.
        /// </summary>
        public static int config_save_safe(IntPtr config, string temp_ext, string backup_ext) => get<config>(config) == null ? -1 : 0;
        #endregion

        #region video
        public static bool obs_get_video_info(ref obs_video_info ovi)
        {
            if (obs == null) return false;
            lock (obs.sync) ovi = obs.video;
            return true;
        }

        public static int obs_reset_video(ref obs_video_info ovi)
        {
            if (obs == null) return -1;
            lock (obs.sync) obs.video = ovi;
            return 0;
        }
        #endregion

        #region scenes and items
        public static void obs_enum_scenes(enum_proc_handler enum_proc, IntPtr param)
        {
            List<obs_source> scenes;
            lock (obs.sync) scenes = obs.scenes.ToList();
            foreach (var scene in scenes)
            {
                if (!enum_proc(param, scene.handle)) break;
            }
        }

        public static void obs_scene_enum_items(IntPtr scene, sceneitem_enum_callback callback, IntPtr param)
        {
            var s = get<obs_source>(scene);
            if (s == null) return;
            List<obs_sceneitem> items;
            lock (obs.sync) items = s.items.ToList();
            foreach (var item in items)
            {
                if (!callback(scene, item.handle, param)) break;
            }
        }

        public static bool obs_sceneitem_is_group(IntPtr item) => get<obs_sceneitem>(item)?.source.id == "group";
        public static IntPtr obs_sceneitem_group_get_scene(IntPtr item) => obs_sceneitem_is_group(item) ? get<obs_sceneitem>(item).source.handle : IntPtr.Zero;
        public static IntPtr obs_sceneitem_get_source(IntPtr item) => get<obs_sceneitem>(item)?.source.handle ?? IntPtr.Zero;
        public static IntPtr obs_sceneitem_get_scene(IntPtr item) => get<obs_sceneitem>(item)?.scene.handle ?? IntPtr.Zero;
        public static IntPtr obs_scene_get_source(IntPtr scene) => scene;
        public static IntPtr obs_scene_from_source(IntPtr source) => get<obs_source>(source)?.id is "scene" or "group" ? source : IntPtr.Zero;

        public static IntPtr obs_scene_add(IntPtr scene, IntPtr source)
        {
            var s = get<obs_source>(scene);
            var src = get<obs_source>(source);
            if (s == null || src == null) return IntPtr.Zero;
            var item = obs.add(new obs_sceneitem
            {
                scene = s,
                source = src,
                info = new obs_transform_info { scale = new Vector2 { x = 1, y = 1 }, alignment = 5 },
            });
            lock (obs.sync) s.items.Add(item);
            return item.handle;
        }

        public static IntPtr obs_scene_sceneitem_from_source(IntPtr scene, IntPtr source)
        {
            var s = get<obs_source>(scene);
            if (s == null) return IntPtr.Zero;
            lock (obs.sync) return s.items.FirstOrDefault(i => i.source.handle == source)?.handle ?? IntPtr.Zero;
        }

        public static void obs_sceneitem_release(IntPtr item)
        {
        }

        /// <summary>
        /// Maps the unit square onto the item's box: source size times scale, turned by rot
        /// degrees about the top left corner, moved to pos.
        /// </summary>
        public static void obs_sceneitem_get_box_transform(IntPtr item, out matrix4 transform)
        {
            var i = get<obs_sceneitem>(item);
            var info = i?.info ?? default;
            var m = Matrix4x4.CreateScale((i?.source.width ?? 0) * info.scale.x, (i?.source.height ?? 0) * info.scale.y, 1)
                * Matrix4x4.CreateRotationZ(info.rot * MathF.PI / 180)
                * Matrix4x4.CreateTranslation(info.pos.x, info.pos.y, 0);
            transform = new matrix4
            {
                x = new vec4 { x = m.M11, y = m.M12, z = m.M13, w = m.M14 },
                y = new vec4 { x = m.M21, y = m.M22, z = m.M23, w = m.M24 },
                z = new vec4 { x = m.M31, y = m.M32, z = m.M33, w = m.M34 },
                t = new vec4 { x = m.M41, y = m.M42, z = m.M43, w = m.M44 },
            };
        }

        public static void obs_sceneitem_get_pos(IntPtr item, out Vector2 pos) => pos = get<obs_sceneitem>(item)?.info.pos ?? default;

        /// <summary>
        /// The binding passes the position by reference; it is read, not written.
        /// </summary>
        public static void obs_sceneitem_set_pos(IntPtr item, out Vector2 pos)
        {
            Unsafe.SkipInit(out pos);
            var info = get_info(item);
            info.pos = pos;
            set_info(item, info);
        }

        public static float obs_sceneitem_get_rot(IntPtr item) => get_info(item).rot;

        public static void obs_sceneitem_set_rot(IntPtr item, float rot)
        {
            var info = get_info(item);
            info.rot = rot;
            set_info(item, info);
        }

        public static void obs_sceneitem_force_update_transform(IntPtr item)
        {
        }

        public static void obs_sceneitem_get_info(IntPtr item, ref obs_transform_info info) => info = get_info(item);
        public static void obs_sceneitem_set_info(IntPtr item, ref obs_transform_info info) => set_info(item, info);

        public static void obs_sceneitem_defer_update_begin(IntPtr item)
        {
        }

        public static void obs_sceneitem_defer_update_end(IntPtr item)
        {
        }

        private static obs_transform_info get_info(IntPtr item)
        {
            var i = get<obs_sceneitem>(item);
            if (i == null) return default;
            lock (obs.sync) return i.info;
        }

        /// <summary>
        /// Applies the transform at once, then signals item_transform on the scene as the custom
        /// build does: the item, the changed property "rot" with no rotation left to apply
        /// (scale 0), no offset (x, y 0) and the item's position.
        /// </summary>
        private static void set_info(IntPtr item, obs_transform_info info)
        {
            var i = get<obs_sceneitem>(item);
            if (i == null) return;
            lock (obs.sync) i.info = info;
            var pointers = new[]
            {
                Marshal.StringToHGlobalAnsi(""), Marshal.StringToHGlobalAnsi("rot"),
                Marshal.AllocHGlobal(sizeof(float)), Marshal.AllocHGlobal(Marshal.SizeOf<Vector2>()),
            };
            Marshal.StructureToPtr(0.0f, pointers[2], false);
            Marshal.StructureToPtr(info.pos, pointers[3], false);
            signal(i.scene.signals, "item_transform", ("item", item), ("relative", pointers[0]), ("propName", pointers[1]),
                ("x", pointers[2]), ("y", pointers[2]), ("scale", pointers[2]), ("pos", pointers[3]));
            foreach (var p in pointers) Marshal.FreeHGlobal(p);
        }

        public static IntPtr obs_transition_get_active_source(IntPtr transition) =>
            get<obs_source>(transition) == null ? IntPtr.Zero : obs.current_scene.handle;
        #endregion

        #region sources
        public static string obs_source_get_id(IntPtr source) => get<obs_source>(source)?.id;

        public static bool obs_enum_input_types(UIntPtr idx, out string id)
        {
            var types = obs?.input_types ?? new string[0];
            id = idx.ToUInt64() < (ulong)types.Length ? types[idx.ToUInt64()] : null;
            return id != null;
        }

        public static IntPtr obs_source_create(string id, string name, IntPtr settings, IntPtr hotkey_data)
        {
            var source = obs.create(id, name);
            var data = get<obs_data>(settings);
            if (data != null)
            {
                lock (obs.sync) foreach (var v in data.values) source.settings.values[v.Key] = v.Value;
            }
            obs_source_update(source.handle, source.settings.handle);
            return source.handle;
        }

        public static IntPtr obs_get_source_by_name(string name) => obs?.sources().FirstOrDefault(s => s.name == name)?.handle ?? IntPtr.Zero;

        public static void obs_source_release(IntPtr source)
        {
        }

        /// <summary>
        /// A camera source lists the plugged-in cameras and the resolutions of its chosen one.
        /// </summary>
        public static IntPtr obs_source_properties(IntPtr source)
        {
            var s = get<obs_source>(source);
            if (s == null) return IntPtr.Zero;
            var props = obs.add(new properties());
            if (s.id == "dshow_input")
            {
                lock (obs.sync)
                {
                    var device = s.settings["video_device_id"] as string;
                    props.list.Add(new ObsProperty("video_device_id", obs.cameras.Keys.ToArray()));
                    props.list.Add(new ObsProperty("resolution", device != null && obs.cameras.TryGetValue(device, out var r) ? r : new string[0]));
                }
            }
            return props.handle;
        }

        public static IntPtr obs_source_get_settings(IntPtr source) => get<obs_source>(source)?.settings.handle ?? IntPtr.Zero;
        public static IntPtr obs_source_get_private_settings(IntPtr source) => get<obs_source>(source)?.private_settings.handle ?? IntPtr.Zero;

        public static void obs_source_update(IntPtr source, IntPtr settings)
        {
            var s = get<obs_source>(source);
            var data = get<obs_data>(settings);
            if (s == null || data == null) return;
            lock (obs.sync)
            {
                foreach (var v in data.values.ToList()) s.settings.values[v.Key] = v.Value;
                if (s.id == "dshow_input") obs.update_dshow(s);
            }
        }

        public static uint obs_source_get_width(IntPtr source) => get<obs_source>(source)?.width ?? 0;
        public static uint obs_source_get_height(IntPtr source) => get<obs_source>(source)?.height ?? 0;
        public static IntPtr obs_source_get_signal_handler(IntPtr source) => get<obs_source>(source)?.signals.handle ?? IntPtr.Zero;

        public static bool obs_source_muted(IntPtr source) => get<obs_source>(source)?.muted ?? false;

        public static void obs_source_set_muted(IntPtr source, bool muted)
        {
            var s = get<obs_source>(source);
            if (s == null) return;
            s.muted = muted;
            signal(s.signals, "mute", ("source", source), ("muted", muted));
        }

        public static float obs_source_get_volume(IntPtr source) => get<obs_source>(source)?.volume ?? 0;

        public static void obs_source_set_volume(IntPtr source, float volume)
        {
            var s = get<obs_source>(source);
            if (s == null) return;
            s.volume = volume;
            signal(s.signals, "volume", ("source", source), ("volume", volume));
        }

        public static IntPtr obs_get_output_source(uint channel)
        {
            if (obs == null) return IntPtr.Zero;
            lock (obs.sync) return obs.outputs.TryGetValue(channel, out var s) ? s.handle : IntPtr.Zero;
        }

        /// <summary>
        /// Puts a source (or none) on an output channel and signals channel_change globally.
        /// </summary>
        public static void obs_set_output_source(uint channel, IntPtr source)
        {
            var prev = obs_get_output_source(channel);
            var s = get<obs_source>(source);
            lock (obs.sync)
            {
                if (s == null) obs.outputs.Remove(channel);
                else obs.outputs[channel] = s;
            }
            signal(obs.signals, "channel_change", ("channel", (long)channel), ("source", source), ("prev_source", prev));
        }

        public static IntPtr obs_get_signal_handler() => obs?.signals.handle ?? IntPtr.Zero;
        #endregion

        #region data
        public static bool obs_data_has_default_value(IntPtr data, string name)
        {
            var d = get<obs_data>(data);
            if (d == null) return false;
            lock (obs.sync) return d.defaults.ContainsKey(name);
        }

        public static bool obs_data_get_bool(IntPtr data, string name)
        {
            var d = get<obs_data>(data);
            if (d == null) return false;
            lock (obs.sync) return d[name] is bool b && b;
        }

        public static void obs_data_release(IntPtr data)
        {
        }
        #endregion

        #region signals
        public static void signal_handler_connect_ref(IntPtr handler, string signal, signal_callback_t callback, IntPtr data)
        {
            var h = get<signal_handler>(handler);
            if (h == null) return;
            lock (obs.sync) h.connections.Add((signal, callback, data));
        }

        public static void signal_handler_disconnect(IntPtr handler, string signal, signal_callback_t callback, IntPtr data)
        {
            var h = get<signal_handler>(handler);
            if (h == null) return;
            lock (obs.sync) h.connections.Remove((signal, callback, data));
        }

        /// <summary>
        /// Copies a value of exactly <paramref name="size"/> bytes, as libobs does.
        /// </summary>
        public static bool calldata_get_data(IntPtr data, string name, IntPtr out_, long size)
        {
            var cd = get<calldata>(data);
            if (cd == null || !cd.values.TryGetValue(name, out var bytes) || bytes.Length != size) return false;
            Marshal.Copy(bytes, 0, out_, bytes.Length);
            return true;
        }

        /// <summary>
        /// Calls every callback connected to <paramref name="signal"/> on the caller's thread with
        /// the given values as calldata (pointers, integers as 8 bytes, floats as doubles, as OBS
        /// stores them, bools as 1 byte).
        /// </summary>
        private static void signal(signal_handler handler, string signal, params (string name, object value)[] values)
        {
            var cd = obs.add(new calldata());
            foreach (var (name, value) in values)
            {
                cd.values[name] = value switch
                {
                    IntPtr p => BitConverter.GetBytes(p.ToInt64()).Take(IntPtr.Size).ToArray(),
                    long l => BitConverter.GetBytes(l),
                    float f => BitConverter.GetBytes((double)f),
                    bool b => new[] { (byte)(b ? 1 : 0) },
                    _ => throw new ArgumentException(name),
                };
            }
            List<(string signal, signal_callback_t callback, IntPtr data)> connections;
            lock (obs.sync) connections = handler.connections.Where(c => c.signal == signal).ToList();
            foreach (var c in connections) c.callback(c.data, cd.handle);
            obs.remove(cd);
        }
        #endregion
    }
}
