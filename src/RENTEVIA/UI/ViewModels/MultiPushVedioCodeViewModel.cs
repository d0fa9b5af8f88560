/*
 * Editable video codec settings for multi-push, which add a resolution and a minimum value to code
 * and bitrate. Every setter raises a change notification.
 */
using Calabash.UI;
using RENTEVIA.Abstract;
using System.Collections.Generic;
using System.Reflection;

namespace RENTEVIA.UI.ViewModels
{
    class MultiPushVedioCodeViewModel : ViewModel, IMultiPushVedioCode
    {
        private int bitrate;
        private string code;
        private IEnumerable<string> codeList;
        private string resolution;
        private int min;

        public MultiPushVedioCodeViewModel(string code, string resolution, int bitrate, int min, IEnumerable<string> list)
        {
            this.code = code;
            this.resolution = resolution;
            this.bitrate = bitrate;
            this.min = min;
            this.codeList = list;
        }

        [Obfuscation(Exclude = true)]
        public int Bitrate
        {
            get => bitrate;
            set
            {
                // A non-positive bitrate keeps the previous value, so -1 keeps 2500. Unlike the
                // audio model, there is no upper cap.
                var val = value > 0 ? value : bitrate;
                bitrate = val;
                TriggerPropertyChanged("Bitrate");
            }
        }

        [Obfuscation(Exclude = true)]
        public string Code
        {
            get => code;
            set
            {
                code = value;
                TriggerPropertyChanged("Code");
            }
        }

        [Obfuscation(Exclude = true)]
        public string Resolution
        {
            get => resolution;
            set
            {
                resolution = value;
                TriggerPropertyChanged("Resolution");
            }
        }

        [Obfuscation(Exclude = true)]
        public IEnumerable<string> CodeList => codeList;

        [Obfuscation(Exclude = true)]
        public int Min
        {
            get => min;
            set
            {
                // Negative values clamp to zero, so -5 becomes 0; the value is not checked against
                // Bitrate.
                var val = value < 0 ? 0 : value;
                min = val;
                TriggerPropertyChanged("Min"); 
            }
        }
    }
}
