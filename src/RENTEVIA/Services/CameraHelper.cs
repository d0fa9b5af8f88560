/*
 * Keeps the current OBS scene's "dshow_input" video capture source attached and sized to fill the
 * output canvas. The constructor creates a named auto-reset Win32 event and starts two background
 * tasks. Initialize waits for OBS, registers for scene changes, switches to the first listed
 * device when the saved one is no longer listed, and attaches the source. WatchHandler blocks on
 * the event and, each time it fires, marks the camera inactive and raises ActivedChanged.
 * AdjustSize picks a capture resolution matching the canvas aspect ratio, or the swapped ratio
 * with a 90-degree turn, and reapplies the item transform until a signal confirms it.
 */
using Calabash.Common;
using Calabash.Util.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static OBS.libobs;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    partial class CameraHelper : Abstract.ICameraHelper, Abstract.ICameraStatusProvider, IDisposable
    {
        /// <summary>
        /// Raised by Attach after reading the device state and by WatchHandler after the camera
        /// event fires; Initialize also uses one raise as its cue to start AdjustSize.
        /// </summary>
        public event EventHandler? ActivedChanged;
        /// <summary>
        /// Written by Attach from the source's private settings and cleared by WatchHandler;
        /// exposed through Actived.
        /// </summary>
        private bool actived;
        private readonly Abstract.IOBSHelper helper;
        /// <summary>
        /// Held in a field so the delegate given to the native callback registration stays
        /// referenced as long as this object lives; a delegate only reachable from native code
        /// could be collected while OBS still calls it.
        /// </summary>
        private obs_frontend_api.obs_frontend_event_cb obs_frontend_event_callback;
        /// <summary>
        /// The source last passed to Attach; UpdateDShowSetting reads the active flag from this
        /// field rather than from its parameter.
        /// </summary>
        private IntPtr dshow_source = IntPtr.Zero;
        /// <summary>
        /// A fresh GUID per instance gives each helper its own named event; Attach hands this name,
        /// not the handle, to the capture source.
        /// </summary>
        private string actived_changed_event_name = Guid.NewGuid().ToString();
        private IntPtr actived_changed_event = IntPtr.Zero;
        public CameraHelper(Abstract.IOBSHelper helper)
        {
            // With these arguments, as in Win32 CreateEvent, the event is auto-reset and starts
            // unsignalled, so each signal wakes WatchHandler exactly once.
            actived_changed_event = Calabash.Util.Win32.Win32Helper.CreateEvent(IntPtr.Zero, false, false, actived_changed_event_name);
            // Makes sure the event starts unsignalled, so WatchHandler does not report a lost
            // camera before anything is attached.
            Calabash.Util.Win32.Win32Helper.ResetEvent(actived_changed_event);
            this.helper = helper;
            // Assigned before Initialize starts, because Initialize registers this delegate with
            // OBS.
            this.obs_frontend_event_callback = obs_frontend_event_handler;
            // Both run on the thread pool so the constructor returns at once; Initialize blocks in
            // WaitOBSInit and WatchHandler blocks on the event with no timeout.
            Task.Run(Initialize);
            Task.Run(WatchHandler);
        }
        /// <summary>
        /// Set by Dispose and checked after every wake-up of WatchHandler.
        /// </summary>
        private bool stop = false;
        private void WatchHandler()
        {
            while (!stop)
            {
                // uint.MaxValue is the Win32 INFINITE timeout, so this returns only when the event
                // is signalled.
                Calabash.Util.Win32.Win32Helper.WaitForSingleObject(actived_changed_event, uint.MaxValue);
                // Dispose signals the event only to wake this loop; checking stop here keeps that
                // wake from being reported as a lost camera.
                if (stop) break;
                this.actived = false;
                ActivedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void obs_frontend_event_handler(obs_frontend_api.obs_frontend_event _event, IntPtr private_data)
        {
            // Only scene changes lead to reattaching and resizing; every other frontend event is
            // ignored.
            if (_event == obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_SCENE_CHANGED)
            {
                Reset();
            }
        }

        private void Initialize()
        {
            helper.WaitOBSInit();
            // When OBS did not come up, no callback is registered and no source is attached.
            if (!helper.Ready) return;
            obs_frontend_api.obs_frontend_add_event_callback(obs_frontend_event_callback, IntPtr.Zero);
            var scene = get_current_scene();
            var dshow = get_dshow_source(scene);
            var properties = new OBS.ObsProperties(obs_source_properties(dshow));
            var settings = new OBS.ObsData(obs_source_get_settings(dshow));
            var list = properties.GetPropertyList();
            // An empty id means no device has been chosen yet for this source.
            var deviceId = settings.GetString("video_device_id");

            var waitActiveChanged = new AutoResetEvent(false);
            // Declared as null first so the lambda can refer to itself and unsubscribe after its
            // first call.
            EventHandler handler = null;
            handler = (s, e) =>
            {
                waitActiveChanged.Set();
                ActivedChanged -= handler;
            };
            // Subscribed before Attach, because Attach itself raises ActivedChanged; that first
            // raise releases the waiting task and the handler removes itself.
            ActivedChanged += handler;
            bool needAdjustSize = false;
            // A device that was already configured still needs its size checked; a newly chosen
            // one below also sets this.
            if (!string.IsNullOrEmpty(deviceId))
            {
                needAdjustSize = true;
            }
            // A scene without a camera has no device list; a device that is still listed stays chosen.
            var items = list.Where(p => p.Name == "video_device_id").FirstOrDefault()?.GetListItemValues().OfType<string>().ToList() ?? new List<string>();
            // Example: saved id "A" and listed ["B","C"] writes "B" and updates the source; an
            // empty saved id is not in the list either, so it also gets "B". An empty list leaves
            // the setting alone.
            if (items.Any() && !items.Contains(deviceId))
            {
                settings.SetString("video_device_id", items.First());
                obs_source_update(dshow, settings.GetPointer());
                needAdjustSize = true;
            }
            settings.Dispose();
            properties.Dispose();

            // Attach stores the source in dshow_source and raises ActivedChanged, which releases
            // waitActiveChanged.
            Attach(dshow);

            if (needAdjustSize)
            {
                // AdjustSize runs on another task once the one-shot handler has fired, so
                // Initialize returns without waiting for it.
                Task.Run(() =>
                {
                    waitActiveChanged.WaitOne();
                    AdjustSize();
                });
            }
        }

        private void Reset()
        {
            // The scene is taken from the current transition's active source rather than from
            // obs_frontend_get_current_scene.
            var transition = obs_frontend_api.obs_frontend_get_current_transition();
            var source = obs_transition_get_active_source(transition);
            obs_source_release(source);
            var scene = obs_scene_from_source(source);
            var dshow = get_dshow_source(scene);
            // Attach runs first because it sets dshow_source, which UpdateDShowSetting inside
            // AdjustSize reads; AdjustSize then finds its scene again through get_current_scene.
            Attach(dshow);
            AdjustSize();
        }

        /// <summary>
        /// Enumerates all scenes and returns the one whose pointer equals the frontend's current
        /// scene; returning false from the callback stops the enumeration. Gives IntPtr.Zero when
        /// none matches.
        /// </summary>
        private IntPtr get_current_scene()
        {
            var current_scene = IntPtr.Zero;
            var current = obs_frontend_api.obs_frontend_get_current_scene();
            obs_source_release(current);
            enum_proc_handler callback = (data, scene) =>
            {
                if (scene != current) return true;
                current_scene = scene;
                return false;
            };
            obs_enum_scenes(callback, IntPtr.Zero);
            return current_scene;
        }

        /// <summary>
        /// Collects the source of every scene item depth first, descending into groups through the
        /// recursive lambda, and returns the first one whose id is "dshow_input", or IntPtr.Zero
        /// when there is none.
        /// </summary>
        private IntPtr get_dshow_source(IntPtr scene)
        {
            var sources = new List<IntPtr>();
            Action<IntPtr> get_scene_items = null;
            get_scene_items = (parent) =>
            {
                sceneitem_enum_callback callback = (s, item, data) =>
                {
                    if (obs_sceneitem_is_group(item))
                    {
                        var g_scene = obs_sceneitem_group_get_scene(item);
                        get_scene_items(g_scene);
                        return true;
                    }
                    var source = obs_sceneitem_get_source(item);
                    sources.Add(source);
                    return true;
                };
                obs_scene_enum_items(parent, callback, IntPtr.Zero);
            };
            get_scene_items(scene);
            return sources.Where(source => obs_source_get_id(source) == "dshow_input").FirstOrDefault();
        }

        /// <summary>
        /// Parses "WxH" text. Example: "1280x720" gives cx 1280, cy 720 and rate ≈ 1.7778. Text
        /// that does not split into two parts throws here, and a non-numeric part makes uint.Parse
        /// throw.
        /// </summary>
        private class resolution
        {
            internal readonly uint cx;
            internal readonly uint cy;
            internal readonly double rate;
            internal readonly string text;
            public resolution(string text)
            {
                this.text = text;
                var r = text.Split("x", StringSplitOptions.RemoveEmptyEntries);
                if (r.Length != 2)
                {
                    throw new Exception("error");
                }
                cx = uint.Parse(r[0]);
                cy = uint.Parse(r[1]);
                rate = cx / (double)cy;
            }
        }

        /// <summary>
        /// Turns every parse failure of resolution into null, so UpdateDShowSetting can drop
        /// unreadable list entries.
        /// </summary>
        private resolution? convert(string x)
        {
            try
            {
                return new resolution(x);
            }
            catch
            {

            }
            return null;
        }


        /// <summary>
        /// The top-left corner of the item's axis-aligned box in canvas coordinates.
        /// </summary>
        private Vector3 GetItemTL(IntPtr item)
        {
            GetItemBox(item, out Vector3 tl, out Vector3 br);
            return tl;
        }

        private Vector2 ConverToVector2(OBS.Vector2 v2)
        {
            return new Vector2(v2.x, v2.y);
        }

        private OBS.Vector2 ConverToOBSVector2(Vector2 v2)
        {
            return new OBS.Vector2() { x = v2.X, y = v2.Y };
        }

        /// <summary>
        /// Copies the rows x, y, z and t into rows 1 to 4, keeping t as the translation row, which
        /// fits the row-vector convention of Vector3.Transform.
        /// </summary>
        private Matrix4x4 ConverToMatrix4x4(OBS.libobs.matrix4 value)
        {
            return new Matrix4x4()
            {
                M11 = value.x.x,
                M12 = value.x.y,
                M13 = value.x.z,
                M14 = value.x.w,

                M21 = value.y.x,
                M22 = value.y.y,
                M23 = value.y.z,
                M24 = value.y.w,

                M31 = value.z.x,
                M32 = value.z.y,
                M33 = value.z.z,
                M34 = value.z.w,

                M41 = value.t.x,
                M42 = value.t.y,
                M43 = value.t.z,
                M44 = value.t.w
            };
        }

        /// <summary>
        /// Maps the four corners of the unit square through the box transform and keeps their
        /// componentwise minimum and maximum, giving a box that still encloses a rotated item.
        /// Example: a transform scaling by 1920×1080 and moving by (100,50) gives tl (100,50) and
        /// br (2020,1130).
        /// </summary>
        private void GetItemBox(IntPtr item, out Vector3 tl, out Vector3 br)
        {
            Vector3 _tl = new Vector3(float.MaxValue, float.MaxValue, 0.0f), _br = new Vector3(float.MinValue, float.MinValue, .0f);
            obs_sceneitem_get_box_transform(item, out var boxTransform);
            var box_transform = ConverToMatrix4x4(boxTransform);

            Action<float, float> vec3_set = (x, y) =>
            {
                var v3 = new Vector3() { X = x, Y = y };
                var v = Vector3.Transform(v3, box_transform);
                _tl = Vector3.Min(_tl, v);
                _br = Vector3.Max(_br, v);
            };

            vec3_set(0.0f, 0.0f);
            vec3_set(1.0f, 0.0f);
            vec3_set(0.0f, 1.0f);
            vec3_set(1.0f, 1.0f);
            tl = _tl;
            br = _br;
        }

        /// <summary>
        /// Shifts the position by the gap between the wanted and current top-left, since moving pos
        /// moves the box by the same amount. Example: current tl (10,20) and wanted (0,0) move pos
        /// by (-10,-20).
        /// </summary>
        private void SetItemTL(IntPtr item, Vector3 tl)
        {
            obs_sceneitem_get_pos(item, out var pos);
            var current_tl = GetItemTL(item);
            pos.x += tl.X - current_tl.X;
            pos.y += tl.Y - current_tl.Y;
            obs_sceneitem_set_pos(item, out pos);
        }

        /// <summary>
        /// Adds rot to the item's current rotation, folds one full turn back into the open range
        /// (-360, 360), then restores the old top-left so the item turns in place. Example: 300 +
        /// 90 = 390 is set as 30.
        /// </summary>
        private void RotateSources(IntPtr sceneItem, float rot)
        {
            var tl = GetItemTL(sceneItem);
            var old_rot = obs_sceneitem_get_rot(sceneItem);
            rot += old_rot;

            if (rot >= 360.0f)
            {
                rot -= 360.0f;
            }
            else if (rot <= -360.0f)
            {
                rot += 360.0f;
            }
            obs_sceneitem_set_rot(sceneItem, rot);
            // The transform must be recomputed before SetItemTL reads the box, or it would measure
            // the unrotated item.
            obs_sceneitem_force_update_transform(sceneItem);
            SetItemTL(sceneItem, tl);
        }

        /// <summary>
        /// Resets the item to position (0,0), unit scale and no rotation, with bounds the size of
        /// the base canvas of the given bounds type and the content centred in them; always returns
        /// true.
        /// </summary>
        private bool CenterAlignItems(IntPtr item, OBS.libobs.obs_bounds_type boundsType)
        {
            obs_video_info ovi = default;
            obs_get_video_info(ref ovi);
            var cx = ovi.base_width;
            var cy = ovi.base_height;
            obs_transform_info info = default;
            info.pos = new OBS.Vector2() { x = 0.0f, y = 0.0f };
            info.scale = new OBS.Vector2() { x = 1.0f, y = 1.0f };
            info.alignment = OBS_ALIGN_LEFT | OBS_ALIGN_TOP;
            info.rot = 0.0f;
            info.bounds = new OBS.Vector2() { x = cx, y = cy };
            info.bounds_type = boundsType;
            info.bounds_alignment = OBS_ALIGN_CENTER;
            obs_sceneitem_set_info(item, ref info);
            return true;
        }
        /// <summary>
        /// Alignment flags as libobs defines them: left 1, top 4, centre 0 with no bits set.
        /// </summary>
        private const uint OBS_ALIGN_LEFT = 0x0001;
        private const uint OBS_ALIGN_TOP = 0x0004;
        private const uint OBS_ALIGN_CENTER = (0 << 0);

        private class TransformInfo
        {
            public Vector2 pos { get; internal set; }
            public float rot { get; internal set; }
            public Vector2 scale { get; internal set; }
            public uint alignment { get; internal set; }
            public obs_bounds_type boundsType { get; internal set; }
            public uint bounds_alignment { get; internal set; }
            public Vector2 bounds { get; internal set; }
        }
        /// <summary>
        /// Returns false without changing the source when the attached source does not report its
        /// device active. Otherwise it lists resolutions whose aspect ratio equals the canvas ratio
        /// within 1e-5 and those equal to its inverse. Example: on a 1920×1080 canvas with 640x480,
        /// 1280x720 and 1920x1080 listed, 1280x720 and 1920x1080 match and 1920x1080 is chosen. On
        /// a 1080×1920 canvas none match directly, so the 16:9 list is used with rotate set.
        /// </summary>
        private bool UpdateDShowSetting(IntPtr dshow, out update_context context)
        {
            context = new update_context();
            bool actived = false;
            var private_settings = obs_source_get_private_settings(dshow_source);
            // The active flag is only trusted when a default value is registered for it; otherwise
            // the device counts as inactive.
            if (obs_data_has_default_value(private_settings, "device_actived"))
            {
                actived = obs_data_get_bool(private_settings, "device_actived");
            }
            obs_data_release(private_settings);
            if (!actived) return false;
            var properties = new OBS.ObsProperties(obs_source_properties(dshow));
            var list = properties.GetPropertyList();
            obs_video_info ovi = default;
            obs_get_video_info(ref ovi);
            var cx = ovi.base_width;
            var cy = ovi.base_height;
            var rate1 = cx / (double)cy;
            var rate2 = cy / (double)cx;
            var settings = new OBS.ObsData(obs_source_get_settings(dshow));
            var resolutions = list.Where(p => p.Name == "resolution").FirstOrDefault().GetListItemValues().OfType<string>().Select(p => convert(p)).Where(p => p != null).ToList();
            var fix_resolutions = resolutions.Where(p => Math.Abs(p.rate - rate1) <= 0.00001).ToList();
            var rotate_resolutions = resolutions.Where(p => Math.Abs(p.rate - rate2) <= 0.00001).ToList();
            bool scale = false;
            bool rotate = false;
            if (!fix_resolutions.Any() && !rotate_resolutions.Any())
            {
                scale = true;
            }
            // A matching ratio is always preferred; the swapped ratio is used only when none
            // matches directly.
            if (!fix_resolutions.Any())
            {
                rotate = true;
            }
            var selected = rotate ? rotate_resolutions : fix_resolutions;
            // When neither ratio matches, both lists are empty and the method stops here with the
            // settings unchanged.
            if (!selected.Any())
            {
                settings.Dispose();
                properties.Dispose();
                return false;
            }

            // The frame will be turned by 90 degrees, so its width has to cover the canvas height.
            if (rotate)
            {
                cy = ovi.base_width;
                cx = ovi.base_height;
            }

            // The smallest resolution at least as wide as the target wins; when none is wide
            // enough, the widest one is taken.
            selected = selected.OrderBy(p => p.cx).ToList();
            var selected_re = selected.Where(p => p.cx >= cx).FirstOrDefault();
            if (selected_re == null)
            {
                selected_re = selected.Last();
            }

            // Both values are written before a single obs_source_update applies them to the
            // source.
            settings.SetString("resolution", selected_re.text);
            settings.SetInt("res_type", 1);
            obs_source_update(dshow, settings.GetPointer());
            settings.Dispose();
            properties.Dispose();
            context.rotate = rotate;
            context.scale = scale;
            // The canvas size and chosen resolution are handed to AdjustSize to compute the item
            // scale.
            context.base_width = ovi.base_width;
            context.base_height = ovi.base_height;
            context.resolution_cx = selected_re.cx;
            context.resolution_cy = selected_re.cy;
            return true;
        }

        private class update_context
        {
            internal bool rotate;
            internal bool scale;
            internal uint base_width;
            internal uint base_height;
            internal uint resolution_cx;
            internal uint resolution_cy;
        }




        /// <summary>
        /// Copies the pointer-sized value stored under name in the calldata into a temporary
        /// unmanaged buffer and reads it as an IntPtr; the buffer is freed before returning.
        /// </summary>
        private IntPtr get_ptr_from_calldata(IntPtr calldata, string name)
        {
            var buffer = Marshal.AllocHGlobal(IntPtr.Size);
            calldata_get_data(calldata, name, buffer, IntPtr.Size);
            var re = Marshal.PtrToStructure<IntPtr>(buffer);
            Marshal.FreeHGlobal(buffer);
            return re;
        }

        /// <summary>
        /// Stops early when there is no camera source, its settings were not updated or it has no
        /// scene item. Otherwise it listens to the scene's item_transform signal, writes the target
        /// transform every 20 ms, up to 100 times, until the callback confirms the rotation, then
        /// releases the item and disconnects.
        /// </summary>
        public void AdjustSize()
        {
            var scene = get_current_scene();
            var dshow = get_dshow_source(scene);
            if (dshow == IntPtr.Zero) return;
            if (!UpdateDShowSetting(dshow, out var context))
                return;
            var sceneitem = obs_scene_sceneitem_from_source(scene, dshow);
            if (sceneitem == IntPtr.Zero) return;
            IntPtr obsSource = obs_scene_get_source(scene);

            OBSSignal obsSignal = new OBSSignal();
            long left = 0;

            AutoResetEvent ready = new AutoResetEvent(false);

            // Ignores signals for other items; for this item it reads the signalled values and,
            // for a "rot" change, sets ready once the rotation plus the signalled scale value hits
            // the target.
            signal_callback_t callback = (data, calldata) =>
            {
                var setSceneitem = get_ptr_from_calldata(calldata, "item");
                if (setSceneitem != sceneitem) return;
                var relative = Marshal.PtrToStringAnsi(get_ptr_from_calldata(calldata, "relative"));
                var propName = Marshal.PtrToStringAnsi(get_ptr_from_calldata(calldata, "propName"));

                var x = Marshal.PtrToStructure<float>(get_ptr_from_calldata(calldata, "x"));
                var y = Marshal.PtrToStructure<float>(get_ptr_from_calldata(calldata, "y"));

                var currentPos = Marshal.PtrToStructure<OBS.Vector2>(get_ptr_from_calldata(calldata, "pos"));
                var curTl = GetItemTL(sceneitem);
                var x2 = currentPos.x + x;
                var y2 = currentPos.y + y;

                var cur_rot = obs_sceneitem_get_rot(sceneitem);
                IntPtr get_sceneitem_scene(IntPtr cur_sceneitem)
                {
                    var cur_scene = obs_sceneitem_get_scene(cur_sceneitem);
                    if (cur_scene == IntPtr.Zero) return IntPtr.Zero;
                    var cur_obsSource = obs_scene_get_source(cur_scene);
                    if (cur_obsSource == IntPtr.Zero) return IntPtr.Zero;
                    return cur_obsSource;
                }

                // For relative "L", the moved x is kept in left.
                if (relative == "L") left = (long)x2;
                // For relative "T", the item's parent scene is walked until an item whose scene
                // source equals this item's scene source is found.
                if (relative == "T")
                {
                    var cur_source = get_sceneitem_scene(sceneitem);
                    bool has_source = false;
                    sceneitem_enum_callback enum_callback = (parent, item, param) =>
                    {
                        var cur_scene = obs_sceneitem_get_scene(item);
                        var cur_obsSource = obs_scene_get_source(cur_scene);
                        if (cur_obsSource == cur_source)
                        {
                            has_source = true;
                            return false;
                        }
                        return true;
                    };
                    var cur_parent_scene = obs_sceneitem_get_scene(sceneitem);
                    obs_scene_enum_items(cur_parent_scene, enum_callback, IntPtr.Zero);
                }

                if (propName == "rot")
                {
                    var scale = Marshal.PtrToStructure<float>(get_ptr_from_calldata(calldata, "scale"));
                    // Target is 90 when rotating, else 0. Example: rotate set, cur_rot 90 and
                    // scale 0 give |90 - 90| < 0.0001, so ready is set.
                    if (Math.Abs((cur_rot + scale) - (context.rotate ? 90.0f : 0.0f)) < 0.0001)
                    {
                        ready.Set();
                    }
                }
            };
            var handler = obs_source_get_signal_handler(obsSource);
            // Connected before the transform is written so the confirming signal cannot be missed.
            obsSignal.Connect(handler, "item_transform", callback, IntPtr.Zero);

            var width = obs_source_get_width(dshow);
            var height = obs_source_get_height(dshow);
            obs_transform_info lastTransform = default;
            // Starts from the item's current info so fields not set below, such as alignment and
            // bounds, keep their values.
            obs_sceneitem_get_info(sceneitem, ref lastTransform);

            if (context.rotate)
            {
                lastTransform.pos.x = context.base_width;
                lastTransform.pos.y = 0;
                lastTransform.rot = 90.0f;
                // Each axis of the turned frame is scaled onto the other canvas axis. Example:
                // canvas 1080×1920 with resolution 1920x1080 gives scale.x 1920/1920 = 1 and
                // scale.y 1080/1080 = 1.
                lastTransform.scale.x = context.base_height / (float)context.resolution_cx;
                lastTransform.scale.y = context.base_width / (float)context.resolution_cy;
            }
            else
            {
                lastTransform.pos.x = 0;
                lastTransform.pos.y = 0;
                lastTransform.rot = 0.0f;
                // Example: canvas 1920×1080 with resolution 1280x720 gives a scale of 1.5 on both
                // axes.
                lastTransform.scale.x = context.base_width / (float)context.resolution_cx;
                lastTransform.scale.y = context.base_height / (float)context.resolution_cy;
            }
            // The transform is applied again until its rotation is signalled, for at most about
            // two seconds.
            var attempts = 0;
            do
            {
                obs_sceneitem_defer_update_begin(sceneitem);
                obs_sceneitem_set_info(sceneitem, ref lastTransform);
                obs_sceneitem_defer_update_end(sceneitem);
            } while (!ready.WaitOne(20) && ++attempts < 100);

            // Releases the item reference returned by obs_scene_sceneitem_from_source.
            obs_sceneitem_release(sceneitem);
            // Disconnected only after the loop, so the callback can still set ready on any
            // attempt.
            obsSignal.Disconnect();
        }

        public bool Actived => actived;

        /// <summary>
        /// Takes the camera source: hands it the name of the event it signals when its camera is
        /// lost, reads whether its device is active and raises ActivedChanged.
        /// </summary>
        private void Attach(IntPtr dshow)
        {
            // Stored first, because UpdateDShowSetting reads the active flag through this field.
            dshow_source = dshow;
            var settings = new OBS.ObsData(obs_source_get_settings(dshow));
            settings.SetString("actived_changed_event_name", actived_changed_event_name);
            obs_source_update(dshow, settings.GetPointer());
            settings.Dispose();
            var private_settings = obs_source_get_private_settings(dshow);
            // Active only when a default is registered for the flag and its value is true.
            actived = obs_data_has_default_value(private_settings, "device_actived") && obs_data_get_bool(private_settings, "device_actived");
            obs_data_release(private_settings);
            // Raised on every attach, whether or not the value changed.
            ActivedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ends the watch on the camera event, waking it first.
        /// </summary>
        public void Dispose()
        {
            // Set before the event is signalled so WatchHandler, once woken, sees it and leaves
            // without raising ActivedChanged.
            stop = true;
            Calabash.Util.Win32.Win32Helper.SetEvent(actived_changed_event_name);
        }
    }
}
