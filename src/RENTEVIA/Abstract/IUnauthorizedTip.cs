/*
 * Data for an unauthorized prompt: a title, auth version text, and the WPF Visibility of the
 * charge button.
 */
using System.Windows;

namespace RENTEVIA.Abstract
{
    public interface IUnauthorizedTip
    {
        string Title { get; set; }
        string AuthVersion { get; set; }
        Visibility ChargeButtonVisibility { get; set; }
    }
}
