/*
 * Wraps an OBS context: it sets up default profiles and video settings when OBS signals init,
 * tracks whether streaming, recording or the replay buffer is active, and applies video setting
 * templates to the current profile. The constructor registers OBSInit with the context only when
 * the context is ready. OBSInit creates the two default profiles on first run, reapplies the
 * template named in the profile, adds a camera source if none exists, hooks frontend events and
 * sets output defaults. Only then does it release WaitOBSInit. Frontend events update the three
 * active flags, and OutputActiveChanged fires on a worker thread whenever any flag flips.
 */
using Autofac;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using static OBS.libobs;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    partial class OBSHelper : IOBSHelper
    {
        /// <summary>
        /// Held in a field so the delegate handed to native code stays reachable for as long as OBS
        /// may call it; assigned only when OBS is ready.
        /// </summary>
        private obs_frontend_api.obs_frontend_event_cb obs_frontend_event_callback;
        private OBSContext.obs_init_handler handler;
        private readonly IVideoSettingTemplateProvider videoSettingTemplates;
        private readonly IMessageBus bus;
        private readonly OBSContext obs;
        private bool stream_active = false;
        private bool record_active = false;
        private bool replay_buffer_active = false;
        public event EventHandler OutputActiveChanged;
        /// <summary>
        /// Signalled when OBSInit finishes, or at construction when OBS is not ready. It is a
        /// manual-reset event, so every later WaitOBSInit returns at once.
        /// </summary>
        private System.Threading.ManualResetEvent init_completed = new System.Threading.ManualResetEvent(false);
        public OBSHelper(OBSContext obs, 
            IVideoSettingTemplateProvider videoSettingTemplates, IMessageBus bus)
        {
            this.videoSettingTemplates = videoSettingTemplates;
            this.bus = bus;
            this.obs = obs;
            // The init handler is registered only when the context is ready; otherwise OBSInit
            // never runs and WaitOBSInit returns at once.
            handler = OBSInit;
            if (obs.Ready)
            {
                // Assigned before the init handler is registered, because OBSInit passes this
                // field to obs_frontend_add_event_callback.
                obs_frontend_event_callback = obs_frontend_event_handler;
                obs._rentevia_set_obs_init_handler(handler);
            }
            else
            {
                init_completed.Set();
            }
        }

        /// <summary>
        /// Works on local copies of the three flags so it can tell whether this event changed any
        /// of them. Starting, started and stopping all count as active, and only the stopped event
        /// clears a flag. An output therefore counts as busy until it has fully stopped. Other
        /// events leave the flags unchanged.
        /// </summary>
        private void obs_frontend_event_handler(obs_frontend_api.obs_frontend_event _event, IntPtr private_data)
        {
            bool stream = stream_active;
            bool record = record_active;
            bool replay_buffer = replay_buffer_active;

            switch (_event)
            {
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_STREAMING_STARTING:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_STREAMING_STARTED:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_STREAMING_STOPPING:
                    stream = true;
                    break;
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_STREAMING_STOPPED:
                    stream = false;
                    break;
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_RECORDING_STARTING:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_RECORDING_STARTED:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_RECORDING_STOPPING:
                    record = true;
                    break;
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_RECORDING_STOPPED:
                    record = false;
                    break;
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_REPLAY_BUFFER_STARTING:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_REPLAY_BUFFER_STARTED:
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_REPLAY_BUFFER_STOPPING:
                    replay_buffer = true;
                    break;
                case obs_frontend_api.obs_frontend_event.OBS_FRONTEND_EVENT_REPLAY_BUFFER_STOPPED:
                    replay_buffer = false;
                    break;
                default:
                    break;
            }

            // Only a real change fires the event. For example, STREAMING_STARTING followed by
            // STREAMING_STARTED fires once, because the second event leaves stream_active at true.
            if (stream != stream_active || record != record_active ||
                replay_buffer != replay_buffer_active)
            {
                stream_active = stream;
                record_active = record;
                replay_buffer_active = replay_buffer;

                // Raised on a thread-pool thread rather than the OBS callback thread, so handlers
                // that touch WPF objects must marshal to the UI thread.
                Task.Run(() =>
                {
                    OutputActiveChanged?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// Applies the template's size and frame rate only when the profile has no user value for
        /// base width or height, so a size the user chose is kept. Both bitrates are set only as
        /// defaults, and only where no user value exists. Returns true only when the video was
        /// reset, and false when OBS is not ready or nothing was resized.
        /// </summary>
        private bool UpdateDefaultSetting(IVideoSettingTemplate videoSetting)
        {
            if (!obs.Ready)
            {
                return false;
            }
            //https://obsproject.com/docs/reference-libobs.html
            var changed = false;
            var profileConfig = obs._obs_get_profile_config();
            if (!config_has_user_value(profileConfig, "Video", "BaseCX") ||
                !config_has_user_value(profileConfig, "Video", "BaseCY"))
            {
                config_set_string(profileConfig, "RENTEVIA", "Video.Setting.Template.Name", videoSetting.Key);
                uint baseW = videoSetting.Resolution.Width;
                uint baseH = videoSetting.Resolution.Height;
                uint outW = baseW;
                uint outH = baseH;
                //Base and output resolution should be same.
                config_set_uint(profileConfig, "Video", "BaseCX", baseW);
                config_set_uint(profileConfig, "Video", "BaseCY", baseH);
                config_set_uint(profileConfig, "Video", "OutputCX", outW);
                config_set_uint(profileConfig, "Video", "OutputCY", outH);
                config_save_safe(profileConfig, "tmp", null);
                // The current video info is read first so fields not set here keep their values;
                // then size and the fps num/den pair are replaced and video is reset.
                obs_video_info ovi = new obs_video_info();
                obs_get_video_info(ref ovi);
                ovi.base_width = baseW;
                ovi.base_height = baseH;
                ovi.output_width = outW;
                ovi.output_height = outH;
                ovi.fps_den = videoSetting.VideoFPS.den;
                ovi.fps_num = videoSetting.VideoFPS.num;
                obs_reset_video(ref ovi);
                changed = true;
            }
            var videoBitrateResult = videoSetting.VideoBitrate;
            if (!config_has_user_value(profileConfig, "SimpleOutput", "VBitrate"))
            {
                // Written as defaults, not user values, so a bitrate the user sets later still
                // takes precedence.
                config_set_default_uint(profileConfig, "SimpleOutput", "VBitrate", videoBitrateResult);
            }
            if (!config_has_user_value(profileConfig, "AdvOut", "FFVBitrate"))
            {
                config_set_default_uint(profileConfig, "AdvOut", "FFVBitrate", videoBitrateResult);
            }
            return changed;
        }

        /// <summary>
        /// Creates each missing default profile, vertical and horizontal, from its matching default
        /// template. Each gets the template name, equal base and output sizes, and both the simple
        /// and advanced bitrates set as user values. The profile config is saved after each one is
        /// filled.
        /// </summary>
        private void AddDefaultProfiles()
        {
            var profiles = new List<string>();
            obs._obs_enum_profiles(((name, path) =>
            {
                profiles.Add(name);
                return true;
            }));
            bool profile_changed = false;
            if (!profiles.Contains("竖屏直播"))
            {
                profile_changed = true;
                obs._obs_add_profile("竖屏直播");
                var v_config = obs._obs_get_profile_config();
                var v_setting = videoSettingTemplates.Vertical_Default;
                config_set_string(v_config, "RENTEVIA", "Video.Setting.Template.Name",
                    v_setting.Key);
                uint baseW = v_setting.Resolution.Width;
                uint baseH = v_setting.Resolution.Height;
                uint outW = baseW;
                uint outH = baseH;
                config_set_uint(v_config, "Video", "BaseCX", baseW);
                config_set_uint(v_config, "Video", "BaseCY", baseH);
                config_set_uint(v_config, "Video", "OutputCX", outW);
                config_set_uint(v_config, "Video", "OutputCY", outH);
                var v_videoBitrateResult = v_setting.VideoBitrate;
                config_set_uint(v_config, "SimpleOutput", "VBitrate", v_videoBitrateResult);
                config_set_uint(v_config, "AdvOut", "FFVBitrate", v_videoBitrateResult);
                config_save_safe(v_config, "tmp", null);
            }

            if (!profiles.Contains("横屏直播"))
            {
                profile_changed = true;
                obs._obs_add_profile("横屏直播");
                var h_config = obs._obs_get_profile_config();
                var h_setting = videoSettingTemplates.Horizontal_Default;
                config_set_string(h_config, "RENTEVIA", "Video.Setting.Template.Name",
                    h_setting.Key);
                uint baseW = h_setting.Resolution.Width;
                uint baseH = h_setting.Resolution.Height;
                uint outW = baseW;
                uint outH = baseH;
                //Base and output resolution should be same.
                config_set_uint(h_config, "Video", "BaseCX", baseW);
                config_set_uint(h_config, "Video", "BaseCY", baseH);
                config_set_uint(h_config, "Video", "OutputCX", outW);
                config_set_uint(h_config, "Video", "OutputCY", outH);
                var h_videoBitrateResult = h_setting.VideoBitrate;
                config_set_uint(h_config, "SimpleOutput", "VBitrate", h_videoBitrateResult);
                config_set_uint(h_config, "AdvOut", "FFVBitrate", h_videoBitrateResult);
                config_save_safe(h_config, "tmp", null);
            }
            // After any profile was added, the list is read again. A profile named "未命名" is
            // removed by switching to it and deleting the current profile.
            if (profile_changed)
            {
                profiles.Clear();
                obs._obs_enum_profiles(((name, path) =>
                {
                    profiles.Add(name);
                    return true;
                }));
                if (profiles.Contains("未命名"))
                {
                    obs._obs_change_profile("未命名");
                    obs._obs_delete_current_profile();
                }
            }
            // Ends with the vertical profile selected, whether or not anything was added above.
            obs._obs_change_profile("竖屏直播");

        }

        /// <summary>
        /// Enumerates all scenes and keeps the one equal to the frontend's current scene. Returns
        /// IntPtr.Zero when no enumerated scene matches.
        /// </summary>
        private IntPtr get_current_scene()
        {
            var search = new CurrentSceneSearch();
            search.current_scene = IntPtr.Zero;
            obs_enum_scenes(new OBS.libobs.enum_proc_handler(search.enum_scene), IntPtr.Zero);
            return search.current_scene;
        }

        /// <summary>
        /// Collects the source of every scene item, descending into groups, and returns the first
        /// source whose id is "dshow_input". Returns IntPtr.Zero when there is none.
        /// </summary>
        private IntPtr get_dshow_source(IntPtr scene)
        {
            var sources = new List<IntPtr>();

            // Declared first and assigned afterwards so the lambda can call itself for nested
            // group scenes.
            Action<IntPtr> get_scene_items = null;
            get_scene_items = new Action<IntPtr>(s =>
            {
                obs_scene_enum_items(s, new sceneitem_enum_callback((parent, item, data) =>
                {
                    if (obs_sceneitem_is_group(item))
                    {
                        var group_scene = obs_sceneitem_group_get_scene(item);
                        get_scene_items(group_scene);
                    }
                    else
                    {
                        var source = obs_sceneitem_get_source(item);
                        sources.Add(source);
                    }
                    return true;
                }), IntPtr.Zero);
            });

            get_scene_items(scene);

            return sources.Where(source => obs_source_get_id(source) == "dshow_input").FirstOrDefault();
        }

        /// <summary>
        /// Adds a camera source to the current scene only when that scene has no dshow_input source
        /// and the dshow_input type appears among the registered input types.
        /// </summary>
        private void AddDShowSource()
        {
            var scene = get_current_scene();
            var targe_source = get_dshow_source(scene);
            if(targe_source == IntPtr.Zero)
            {
                var source_list = new List<string>();
                // Input types are read by index until the enumeration reports that there are no
                // more.
                for (uint i = 0; ; i++)
                {
                    string _id;
                    if (!obs_enum_input_types((UIntPtr)i, out _id))
                        break;
                    source_list.Add(_id);
                }
                if (source_list.Where(p => p == "dshow_input").Any())
                {
                    // Picks a name that no existing source uses, so a second camera does not
                    // collide with an existing name.
                    var name = GetNewSourceName("dshow_input", "摄像头");
                    targe_source = OBS.libobs.obs_source_create("dshow_input", name, IntPtr.Zero, IntPtr.Zero);
                    obs_scene_add(scene, targe_source);
                    // The reference returned by obs_source_create is released once the scene has
                    // added the source.
                    obs_source_release(targe_source);
                }
            }
           
        }

        /// <summary>
        /// Called by the context through the registered init handler. Order matters: profiles are
        /// created first, then the current profile's template is reapplied, the camera source is
        /// added, the event callback is hooked and output defaults are set. init_completed is
        /// signalled last, so WaitOBSInit callers see a finished setup.
        /// </summary>
        private void OBSInit()
        {
            var global_config = obs._obs_get_global_config();
            // The flag defaults to false so the first run creates the profiles. It is then stored
            // as a user value of true, so later runs skip profile creation.
            if (!config_has_user_value(global_config, "RENTEVIA", "HasDefaultProfile"))
            {
                config_set_default_bool(global_config, "RENTEVIA", "HasDefaultProfile", false);
            }
            if (!config_get_bool(global_config, "RENTEVIA", "HasDefaultProfile"))
            {
                AddDefaultProfiles();
                config_set_bool(global_config, "RENTEVIA", "HasDefaultProfile", true);
            }

            // Reads the template name stored in the current profile. When it names a known
            // template, UpdateDefaultSetting applies it only if the profile lacks a user
            // resolution.
            var template_key = config_get_string(obs._obs_get_profile_config(), "RENTEVIA", "Video.Setting.Template.Name");
            if (!string.IsNullOrEmpty(template_key))
            {
                var template = videoSettingTemplates.Where(p => p.Key == template_key).FirstOrDefault();
                if (template != null)
                {
                    UpdateDefaultSetting(template);
                }
            }

            AddDShowSource();

            obs_frontend_api.obs_frontend_add_event_callback(obs_frontend_event_callback, IntPtr.Zero);

            var profileConfig = obs._obs_get_profile_config();

            // When either retry value lacks a user value, both get defaults of 3; a value the user
            // already set still takes precedence over its default.
            if (!config_has_user_value(profileConfig, "Output", "RetryDelay") ||
                !config_has_user_value(profileConfig, "Output", "MaxRetries"))
            {
                config_set_default_uint(profileConfig, "Output", "RetryDelay", 3);
                config_set_default_uint(profileConfig, "Output", "MaxRetries", 3);
            }

            // When either bitrate lacks a user value, the vertical default bitrate is published on
            // a worker thread for listeners.
            if (!config_has_user_value(profileConfig, "SimpleOutput", "VBitrate") ||
                !config_has_user_value(profileConfig, "AdvOut", "FFVBitrate"))
            {
                Task.Run(() =>
                {
                    bus.Publish(new MultiPushVideoCodeMessage((int)videoSettingTemplates.Vertical_Default.VideoBitrate));
                });
            }
            init_completed.Set();
        }

        public bool Ready => obs.Ready;

        /// <summary>
        /// True while any of the three outputs is starting, running or stopping.
        /// </summary>
        public bool OutputActive => stream_active || record_active || replay_buffer_active;

        public void HideUI()
        {
            if (obs.Ready)
            {
                obs._obs_hide();
            }
        }

        public void SaveProject()
        {
            if (obs.Ready)
            {
                obs._obs_save_project();
            }
        }

        public void ShowUI()
        {
            if (obs.Ready)
            {
                obs._obs_show();
            }
        }

        /// <summary>
        /// Unlike UpdateDefaultSetting, it overwrites user values. It stores the template name,
        /// equal base and output sizes and both bitrates, saves the profile, resets video with the
        /// template's size and frame rate, then publishes the bitrate. Returns false only when OBS
        /// is not ready.
        /// </summary>
        public bool UpdateVideoSetting(IVideoSettingTemplate videoSetting)
        {
            if (!obs.Ready)
            {
                return false;
            }
            var profileConfig = obs._obs_get_profile_config();
            config_set_string(profileConfig, "RENTEVIA", "Video.Setting.Template.Name", videoSetting.Key);

            uint baseW = videoSetting.Resolution.Width;
            uint baseH = videoSetting.Resolution.Height;
            uint outW = baseW;
            uint outH = baseH;
            //Base and output resolution should be same.
            config_set_uint(profileConfig, "Video", "BaseCX", baseW);
            config_set_uint(profileConfig, "Video", "BaseCY", baseH);
            config_set_uint(profileConfig, "Video", "OutputCX", outW);
            config_set_uint(profileConfig, "Video", "OutputCY", outH);

            config_set_uint(profileConfig, "SimpleOutput", "VBitrate", videoSetting.VideoBitrate);

            config_set_uint(profileConfig, "AdvOut", "FFVBitrate", videoSetting.VideoBitrate);
            config_save_safe(profileConfig, "tmp", null);
            obs_video_info ovi = new obs_video_info();
            obs_get_video_info(ref ovi);
            ovi.base_width = baseW;
            ovi.base_height = baseH;
            ovi.output_width = outW;
            ovi.output_height = outH;
            ovi.fps_den = videoSetting.VideoFPS.den;
            ovi.fps_num = videoSetting.VideoFPS.num;
            obs_reset_video(ref ovi);
            // Published off the calling thread, after the video reset has been requested.
            Task.Run(() =>
            {
                bus.Publish(new MultiPushVideoCodeMessage((int)videoSetting.VideoBitrate));
            });
            return true;
        }

        /// <summary>
        /// Returns IntPtr.Zero when OBS is not ready, so callers must check the result before
        /// passing it to config functions.
        /// </summary>
        public IntPtr GetProfileConfig()
        {
            if (obs.Ready)
            {
                return obs._obs_get_profile_config();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Blocks the caller until OBSInit has finished, or returns at once when OBS is not ready.
        /// </summary>
        public void WaitOBSInit()
        {
            init_completed.WaitOne();
        }

        /// <summary>
        /// The base name if no source has it, else the first free "base 2", "base 3", ...
        /// </summary>
        private string GetNewSourceName(string id, string baseName)
        {
            var name = baseName;
            for (int i = 2; ; i++)
            {
                var source = obs_get_source_by_name(name);
                if (source == IntPtr.Zero)
                {
                    return name;
                }
                // Each source found by name is a new reference, so it is released before the next
                // name is tried.
                obs_source_release(source);
                name = $"{baseName} {i}";
            }
        }

        private sealed partial class CurrentSceneSearch
        {
            /// <summary>
            /// Stays IntPtr.Zero unless enum_scene meets the frontend's current scene.
            /// </summary>
            public IntPtr current_scene;

            /// <summary>
            /// Callback for obs_enum_scenes: returns true to keep enumerating and false to stop at
            /// the current scene. The frontend's current scene is fetched and released on each
            /// call, so only its pointer value is compared and no reference is held.
            /// </summary>
            public bool enum_scene(IntPtr data, IntPtr scene)
            {
                var current = obs_frontend_api.obs_frontend_get_current_scene();
                obs_source_release(current);
                if (scene != current)
                {
                    return true;
                }
                current_scene = scene;
                return false;
            }
        }
    }
}
