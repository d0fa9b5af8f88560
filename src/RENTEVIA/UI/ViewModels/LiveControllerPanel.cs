/*
 * Backs a live-control panel that exposes the injected audio controller, the portrait video
 * templates, the selected template and an Enable flag that follows the OBS output state. At
 * construction it probes for obs.dll. If the library loads, a background task waits for OBS to
 * initialise, reads the stored template key from the profile config and selects the matching
 * template. Choosing a template through Current pushes it to OBS and resizes the camera, and each
 * OutputActiveChanged event updates Enable.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LiveTool.Interface;
using RENTEVIA.Abstract;
using System;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.livecontrollerpanel")]
    public class LiveControllerPanel : ViewModel, ILiveControllerPanel
    {
        private IVideoSettingTemplate current;
        private readonly IOBSHelper obs_helper;
        private readonly ICameraHelper cameraHelper;

        public LiveControllerPanel(IAudioController audioController, IVideoSettingTemplateProvider videoSettingTemplates, IOBSHelper obs_helper, ICameraHelper cameraHelper)
        {
            this.AudioController = audioController;
            this.obs_helper = obs_helper;
            // Keeps only templates whose width is less than their height, so 720x1280 stays and
            // 1280x720 is dropped; the list is built once here.
            this.VideoSettingTemplates = videoSettingTemplates.Where(p => p.Resolution.Width < p.Resolution.Height).ToList();
            // If obs.dll cannot be loaded, the startup task and SetCurrent do nothing; field
            // initialisers run first, so this false overrides the initial true.
            if (Calabash.Util.Win32.Win32Helper.LoadLibrary("obs.dll") == IntPtr.Zero)
            {
                has_obs_module = false;
            }

            this.Enable = true;
            this.obs_helper.OutputActiveChanged += OnOutputActiveChanged;
            this.cameraHelper = cameraHelper;

            System.Threading.Tasks.Task.Run(() =>
            {
                if(has_obs_module)
                {
                    obs_helper.WaitOBSInit();
                    var config = obs_helper.GetProfileConfig();
                    var key = OBS.libobs.config_get_string(config, "RENTEVIA", "Video.Setting.Template.Name");
                    // FirstOrDefault leaves current null when the stored key matches no portrait
                    // template.
                    this.current = this.VideoSettingTemplates.Where(p => p.Key == key).FirstOrDefault();
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        TriggerPropertyChanged(nameof(Current));
                    });
                }
            });
        }
        private readonly bool has_obs_module = true;

        private void OnOutputActiveChanged(object sender, EventArgs e)
        {
            // Enable is the inverse of OutputActive; its setter raises nothing, hence the explicit
            // notification through the UI dispatcher.
            this.Enable = !obs_helper.OutputActive;

            Application.Current.Dispatcher.Invoke(() =>
            {
                TriggerPropertyChanged(nameof(Enable));
            });
        }

        private void SetCurrent(IVideoSettingTemplate value)
        {
            if(!has_obs_module)
            {
                return;
            }

            // current changes and the camera is resized only when OBS accepts the new setting; no
            // PropertyChanged is raised here.
            if (obs_helper.UpdateVideoSetting(value))
            {
                cameraHelper.AdjustSize();
                current = value;
            }
        }

        [Obfuscation(Exclude = true)]
        public bool Enable { get; private set; }

        [Obfuscation(Exclude = true)]
        public IAudioController AudioController { get; }

        [Obfuscation(Exclude = true)]
        public IEnumerable<IVideoSettingTemplate> VideoSettingTemplates { get; }

        [Obfuscation(Exclude = true)]
        public IVideoSettingTemplate Current
        {
            get => current;
            set => this.SetCurrent(value);
        }
    }
}
