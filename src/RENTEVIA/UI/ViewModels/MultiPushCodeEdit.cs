/*
 * Backs the codec edit dialog by wrapping the provider's audio and video codec config in editable
 * view models. Any edit marks the dialog as changed. On OK it writes both view models back to the
 * provider and sends an UpdateCodec JSON command to the dispatcher, then closes the window.
 */
using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Messages;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.multiPushCodeEdit")]
    class MultiPushCodeEdit : ViewModel, IWindowViewModel
    {
        private Window window;
        /// <summary>
        /// Set by any property change of either codec view model and never cleared, so a single
        /// edit counts even if it is reverted.
        /// </summary>
        private bool isChanged;
        private IMultiPushRoomProvider platformProvider;
        private IMultiPushDispactcher multiPushDispactcher;
        private MultiPushAudioCodeViewModel audio;
        private MultiPushVedioCodeViewModel vedio;

        public MultiPushCodeEdit(IMultiPushRoomProvider platformProvider, IMultiPushDispactcher multiPushDispactcher, IMessageBoxHelper messageBoxHelper)
        {
            this.platformProvider = platformProvider;
            this.multiPushDispactcher = multiPushDispactcher;

            this.OK = new CalabashCommand(OnOkHandler);

            var audioCode = this.platformProvider.Config.AudioCode;
            var videoCode = this.platformProvider.Config.VedioCode;

            // A missing codec config leaves its view model null, and Audio or Vedio then returns
            // null.
            if (audioCode != null)
            {
                this.audio = new MultiPushAudioCodeViewModel(audioCode.Code, audioCode.Bitrate, audioCode.CodeList);
                this.audio.PropertyChanged += OnCodeEditPropertyChanged;
            }

            if(videoCode!=null)
            {
                this.vedio = new MultiPushVedioCodeViewModel(videoCode.Code, videoCode.Resolution, videoCode.Bitrate, videoCode.Min, videoCode.CodeList);
                this.vedio.PropertyChanged += OnCodeEditPropertyChanged;
            }
        }

        private void OnCodeEditPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           isChanged = true;
        }

        private void OnOkHandler(object obj)
        {
            // Only a config with both audio and video is edited, since the block below reads both.
            if(audio!=null&&vedio!=null)
            {
                // Without edits nothing is sent, but the window is still closed.
                if (isChanged)
                {
                    // The provider receives the live view models, while the JSON carries plain
                    // copies of their values.
                    this.platformProvider.Update(this.audio);
                    this.platformProvider.Update(this.vedio);
                    MultiPushAudioCode audioCode = new MultiPushAudioCode()
                    {
                        Code = this.audio.Code,
                        Bitrate = this.audio.Bitrate,
                        CodeList = this.audio.CodeList
                    };

                    MultiPushVedioCode videoCode = new MultiPushVedioCode()
                    {
                        Code = this.vedio.Code,
                        Bitrate = this.vedio.Bitrate,
                        Resolution = this.vedio.Resolution,
                        Min = this.vedio.Min,
                        CodeList = this.vedio.CodeList

                    };
                    // Produces one object with cmd set to UpdateCodec and the two codec objects
                    // under acodec and vcodec.
                    var json = JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        { "cmd", "UpdateCodec" },
                        { "acodec", audioCode },
                        { "vcodec", videoCode }
                    });

                    this.multiPushDispactcher.Send(json);

                }

            }

            // Closes whether or not anything was saved; window is null if OwnerWindow was never
            // set.
            window?.Close();
        }


        [Obfuscation(Exclude = true)]
        public ICommand OK { get; }

        [Obfuscation(Exclude = true)]
        public IMultiPushDeviceCode Audio => audio;

        [Obfuscation(Exclude = true)]
        public IMultiPushDeviceCode Vedio => vedio;

        public Window OwnerWindow
        {
            set
            {
                this.window = value;
            }
        }
    }
}
