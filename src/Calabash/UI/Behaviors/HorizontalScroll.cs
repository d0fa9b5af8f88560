/*
 * Turns mouse-wheel input on the attached ScrollViewer into horizontal scrolling. Each wheel event
 * moves the view one line sideways, keeps it at the top, and marks the event handled so the usual
 * vertical scroll does not run.
 */
namespace Calabash.UI.Behaviors
{
    using Microsoft.Xaml.Behaviors;

    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// 水平滚动条
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class HorizontalScroll : Behavior<ScrollViewer>
    {
        private ScrollViewer scrollView;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Unhooks any earlier viewer so that attaching again does not leave a stale handler.
            if (scrollView != null)
            {
                scrollView.PreviewMouseWheel -= View_PreviewMouseWheel;
            }

            this.scrollView = this.AssociatedObject;

            this.scrollView.PreviewMouseWheel += View_PreviewMouseWheel;
        }

        private void View_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (scrollView != null)
            {
                // A positive delta (wheel pushed away) scrolls left; zero or negative scrolls
                // right.
                if (e.Delta > 0)
                {
                    this.scrollView.LineLeft();
                }
                else
                {
                    this.scrollView.LineRight();
                }

                // Keeps the vertical offset at the top.
                this.scrollView.ScrollToTop();
                e.Handled = true;
            }
        }
    }
}
