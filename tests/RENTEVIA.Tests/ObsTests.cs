using System;
using System.Linq;
using System.Numerics;
using Vector2 = System.Numerics.Vector2;
using System.Threading;
using Autofac;
using Calabash.Common;
using OBS;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Xunit;
using static OBS.libobs;

namespace RENTEVIA.Tests
{
    /// <summary>
    /// The OBS stand-in is one per process, so these tests run alone.
    /// </summary>
    [CollectionDefinition("OBS", DisableParallelization = true)]
    public class ObsCollection
    {
    }

    [Collection("OBS")]
    public class ObsTests
    {
        private static void WaitUntil(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 5000));
        }

        private static string Profile(IOBSHelper helper, string section, string name)
        {
            return config_get_string(helper.GetProfileConfig(), section, name);
        }

        private static MultiPushVideoCodeMessage NextBitrate(HostFixture host, Action action)
        {
            MultiPushVideoCodeMessage message = null;
            host.Resolve<IMessageBus>().Subscre<MultiPushVideoCodeMessage>(m => message = m, 0);
            action();
            WaitUntil(() => message != null);
            return message;
        }

        [Fact]
        public void InitOnFreshObsCreatesProfilesSelectsPortraitAndAddsCamera()
        {
            var obs = frontend.launch();
            using var host = new HostFixture();
            var helper = host.Resolve<IOBSHelper>();
            helper.WaitOBSInit();

            Assert.True(helper.Ready);
            Assert.Equal(new[] { "竖屏直播", "横屏直播" }, obs.profiles.Select(p => p.name));
            Assert.Equal("竖屏直播", obs.profile);
            Assert.Equal("vertical_720p", Profile(helper, "RENTEVIA", "Video.Setting.Template.Name"));
            Assert.Equal((720u, 1280u), (obs.video.base_width, obs.video.base_height));
            Assert.Equal("1280", obs.profiles[1].config.get("Video", "BaseCX"));
            Assert.Equal("3", Profile(helper, "Output", "MaxRetries"));
            var camera = obs.current_scene.items.Single().source;
            Assert.Equal(("dshow_input", "摄像头"), (camera.id, camera.name));
        }

        [Fact]
        public void InitAppliesSavedPresetToProfileWithoutVideoAndPublishesDefaultBitrate()
        {
            var obs = frontend.launch();
            config_set_bool(obs.global_config.handle, "RENTEVIA", "HasDefaultProfile", true);
            config_set_string(obs.profile_config.handle, "RENTEVIA", "Video.Setting.Template.Name", "vertical_540p");
            obs_scene_add(obs.current_scene.handle, obs_source_create("dshow_input", "摄像头", IntPtr.Zero, IntPtr.Zero));
            using var host = new HostFixture();
            IOBSHelper helper = null;

            var message = NextBitrate(host, () => helper = host.Resolve<IOBSHelper>());

            Assert.Equal(2500, message.Bitrate);
            Assert.Equal(("540", "960"), (Profile(helper, "Video", "BaseCX"), Profile(helper, "Video", "OutputCY")));
            Assert.Equal((540u, 960u, 30u), (obs.video.base_width, obs.video.output_height, obs.video.fps_num));
            Assert.Equal("1500", Profile(helper, "SimpleOutput", "VBitrate"));
            Assert.False(config_has_user_value(helper.GetProfileConfig(), "SimpleOutput", "VBitrate"));
            Assert.Equal(new[] { "未命名" }, obs.profiles.Select(p => p.name));
            Assert.Single(obs.current_scene.items);
        }

        [Fact]
        public void ChoosingPresetWritesResolutionAndBitrateIntoProfile()
        {
            var obs = frontend.launch();
            using var host = new HostFixture();
            var helper = host.Resolve<IOBSHelper>();
            helper.WaitOBSInit();
            var panel = host.Resolve<ILiveControllerPanel>();
            Assert.DoesNotContain(panel.VideoSettingTemplates, t => t.Resolution.Width > t.Resolution.Height);

            var message = NextBitrate(host, () => panel.Current = panel.VideoSettingTemplates.Single(t => t.Key == "vertical_1080p"));

            Assert.Equal(4000, message.Bitrate);
            Assert.Equal("vertical_1080p", Profile(helper, "RENTEVIA", "Video.Setting.Template.Name"));
            Assert.Equal(new[] { "1080", "1920", "1080", "1920", "4000", "4000" },
                new[] { ("Video", "BaseCX"), ("Video", "BaseCY"), ("Video", "OutputCX"), ("Video", "OutputCY"), ("SimpleOutput", "VBitrate"), ("AdvOut", "FFVBitrate") }
                .Select(k => Profile(helper, k.Item1, k.Item2)));
            Assert.Equal((1080u, 1920u), (obs.video.output_width, obs.video.output_height));
        }

        [Fact]
        public void CameraOfTheCurrentSceneIsTurnedToFillCanvasAlsoAfterASceneChange_AndItsLossIsReported()
        {
            var obs = frontend.launch();
            obs.cameras["usb-cam"] = new[] { "640x480", "1920x1080", "1280x720" };
            // The current scene is not the last one listed.
            var second = obs.create("scene", "场景 2");
            obs.scenes.Add(second);
            using var host = new HostFixture();
            var camera = host.Resolve<ICameraHelper>();
            host.Resolve<IOBSHelper>().WaitOBSInit();
            var item = obs.current_scene.items.Single();

            WaitUntil(() => obs_sceneitem_get_rot(item.handle) == 90);

            Assert.True(camera.Actived);
            Assert.Equal(new object[] { "usb-cam", "1280x720", 1L }, new[] { "video_device_id", "resolution", "res_type" }.Select(k => item.source.settings[k]));
            obs_sceneitem_get_box_transform(item.handle, out var box);
            var m = new Matrix4x4(box.x.x, box.x.y, box.x.z, box.x.w, box.y.x, box.y.y, box.y.z, box.y.w,
                box.z.x, box.z.y, box.z.z, box.z.w, box.t.x, box.t.y, box.t.z, box.t.w);
            var corners = new[] { Vector2.Zero, Vector2.UnitX, Vector2.UnitY, Vector2.One }.Select(c => Vector2.Transform(c, m)).ToList();
            Assert.Equal(0, corners.Min(c => c.X), 3);
            Assert.Equal(0, corners.Min(c => c.Y), 3);
            Assert.Equal(720, corners.Max(c => c.X), 3);
            Assert.Equal(1280, corners.Max(c => c.Y), 3);

            var settings = obs.add(new obs_data());
            settings.values["video_device_id"] = "usb-cam";
            var other = obs_scene_add(second.handle, obs_source_create("dshow_input", "摄像头 2", settings.handle, IntPtr.Zero));
            frontend.set_current_scene(second);
            WaitUntil(() => obs_sceneitem_get_rot(other) == 90);
            Assert.True(camera.Actived);

            var lost = false;
            camera.ActivedChanged += (s, e) => lost = !camera.Actived;
            obs.unplug_camera("usb-cam");
            WaitUntil(() => lost);
        }

        [Fact]
        public void ConfiguredCameraStaysChosen_AndASceneWithoutCameraIsReportedAtStart()
        {
            var obs = frontend.launch();
            obs.cameras["usb-cam"] = new[] { "1280x720" };
            obs.cameras["hd-cam"] = new[] { "1280x720" };
            config_set_bool(obs.global_config.handle, "RENTEVIA", "HasDefaultProfile", true);
            var settings = obs.add(new obs_data());
            settings.values["video_device_id"] = "hd-cam";
            obs_scene_add(obs.current_scene.handle, obs_source_create("dshow_input", "摄像头", settings.handle, IntPtr.Zero));
            using (var host = new HostFixture())
            {
                host.Resolve<ICameraHelper>();
                var camera = obs.current_scene.items.Single().source;
                WaitUntil(() => camera.settings["actived_changed_event_name"] != null);
                Assert.Equal("hd-cam", camera.settings["video_device_id"]);
            }

            // An OBS without the camera input: no camera is added, and its absence is reported.
            obs = frontend.launch();
            obs.input_types[0] = "no_camera_input";
            using var other = new HostFixture();
            var reported = false;
            lock (obs.sync)
            {
                other.Resolve<ICameraHelper>().ActivedChanged += (s, e) => reported = true;
            }
            WaitUntil(() => reported);
            Assert.Empty(obs.current_scene.items);
            Assert.False(other.Resolve<ICameraHelper>().Actived);
        }

        [Fact]
        public void AudioDeviceFollowsMuteAndVolumeSignalsAndItsChannel()
        {
            frontend.launch();
            using var host = new HostFixture();
            var desktop = host.Resolve<IDesktopAudioDevice>();
            var mic = host.Resolve<IAuxAudioDevice>();
            var source = obs_get_output_source(1);
            Assert.True(desktop.HasDevice && !desktop.Disabled && !desktop.Muted);

            obs_source_set_muted(source, true);
            obs_source_set_volume(source, 0.25f);
            Assert.True(desktop.Muted);
            Assert.Equal(25, desktop.Volume, 3);

            desktop.Volume = 60;
            desktop.Muted = false;
            Assert.Equal(0.6f, obs_source_get_volume(source), 3);
            Assert.False(obs_source_muted(source) || desktop.Muted);
            Assert.Equal(60, desktop.Volume, 3);

            obs_set_output_source(1, IntPtr.Zero);
            Assert.False(desktop.HasDevice);
            Assert.True(desktop.Disabled);
            Assert.True(mic.HasDevice);
        }

        [Fact]
        public void StreamingStartedAndStoppedSwitchOutputActive()
        {
            frontend.launch();
            using var host = new HostFixture();
            var helper = host.Resolve<IOBSHelper>();
            helper.WaitOBSInit();
            var changes = 0;
            helper.OutputActiveChanged += (s, e) => Interlocked.Increment(ref changes);

            frontend.obs_frontend_streaming_start();
            WaitUntil(() => changes == 1);
            Assert.True(helper.OutputActive);

            frontend.obs_frontend_streaming_stop();
            WaitUntil(() => changes == 2);
            Assert.False(helper.OutputActive);
        }

        [Fact]
        public void ObsThatNeverReportsReadyLeavesNothingWaiting()
        {
            frontend.launch(ready: false);
            using var host = new HostFixture();
            var mic = host.Resolve<IAuxAudioDevice>();
            var helper = host.Resolve<IOBSHelper>();

            helper.WaitOBSInit();
            Assert.False(helper.Ready);
            Assert.True(mic.Disabled);
            Assert.False(host.Resolve<ICameraHelper>().Actived);
        }
    }
}
