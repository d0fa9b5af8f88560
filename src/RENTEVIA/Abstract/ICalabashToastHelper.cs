/*
 * Shows a toast message, optionally over a given owner window, with options defaulting to null.
 */
using System.Windows;
using System.Windows.Threading;

namespace RENTEVIA.Abstract
{
    public interface ICalabashToastHelper
    {
        void ShowToast(string msg, CalabashToastOptions options = null);

        void ShowToast(Window owner, string msg, CalabashToastOptions options = null);
    }
}
