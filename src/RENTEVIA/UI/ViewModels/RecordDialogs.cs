using Calabash.Common;
using Calabash.UI;
using Calabash.UI.Common;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace RENTEVIA.UI.ViewModels
{
    /// <summary>
    /// 录制开始选择: the folder the recording is saved to.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.recordstartdialog")]
    class RecordStartDialog : RecordRemoveDialog
    {
        private string _folder;

        [Obfuscation(Exclude = true)]
        public string Folder
        {
            get => _folder;
            set
            {
                _folder = value;
                TriggerPropertyChanged(nameof(Folder));
            }
        }

        [Obfuscation(Exclude = true)]
        public ICommand Browse => new CalabashCommand(_ =>
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = Folder })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Folder = dialog.SelectedPath;
                }
            }
        });
    }

    /// <summary>
    /// 录制删除提示: OK closes the window given as parameter with a yes; the view's cancel button
    /// closes it with a no.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency, typeof(IViewModel), "vm.assistant.rentevia.recordremovedialog")]
    class RecordRemoveDialog : ViewModel
    {
        [Obfuscation(Exclude = true)]
        public ICommand OK => new CalabashCommand<Window>(window => window.DialogResult = true);
    }
}
