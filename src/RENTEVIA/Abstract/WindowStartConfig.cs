/*
 * Describes how a window opens: modal or not, its owner window, and whether it closes by itself.
 * With no arguments, the window is non-modal, has no owner and does not auto-close.
 */
using System.Windows;

namespace RENTEVIA.Abstract
{
    public class WindowStartConfig
    {
        public WindowStartConfig(bool isModal = false, Window window = null, bool autoClose = false)
            {
            this.IsModal = isModal;
            this.OwnerWindow = window;
            this.AutoClose = autoClose;
            }
        public bool IsModal { set; get; }
        public Window OwnerWindow { set; get; }
        public bool AutoClose { set; get; }
    }

}
