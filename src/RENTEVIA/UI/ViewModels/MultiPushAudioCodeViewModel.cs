/*
 * Editable audio codec settings for multi-push. Code and Bitrate raise change notifications, and
 * the list of code choices is fixed at construction.
 */
using Calabash.UI;
using RENTEVIA.Abstract;
using System.Collections.Generic;
using System.Reflection;

namespace RENTEVIA.UI.ViewModels
{
    class MultiPushAudioCodeViewModel : ViewModel, IMultiPushAudioCode
    {
        private int bitrate;
        private string code;
        private IEnumerable<string> codeList;

        /// <summary>
        /// The constructor stores its values without the Bitrate setter's checks.
        /// </summary>
        public MultiPushAudioCodeViewModel(string code, int bitrate, IEnumerable<string> list)
        {
            this.code = code;
            this.bitrate = bitrate;
            this.codeList = list;
        }
        
        [Obfuscation(Exclude = true)]
        public int Bitrate
        {
            get => bitrate;
            set
            {
                // Non-positive input keeps the old bitrate, and values are capped at 10000; for
                // example, 0 keeps 128 and 12000 becomes 10000. The notification fires even when
                // nothing changed.
                var val = value > 0 ? value : bitrate;
                val = val > 10000 ? 10000 : val;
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

        public IEnumerable<string> CodeList => codeList;
    }
}
