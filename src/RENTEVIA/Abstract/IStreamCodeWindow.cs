/*
 * The view model of a stream-code window: it raises property changes, refreshes its status, and
 * holds a settable success-close flag.
 */
using Calabash.UI.Common;
using System.ComponentModel;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// 推流码窗口接口
    /// </summary>
    public interface IStreamCodeWindow : IWindowViewModel, INotifyPropertyChanged
    {
        bool IsCompletedSuccessClose { get; set; }
        /// <summary>
        /// 刷新状态
        /// </summary>
        void RefreshStatus();
    }
}
