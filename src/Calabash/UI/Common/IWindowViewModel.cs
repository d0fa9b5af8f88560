/*
 * Describes a disposable, change-notifying view model that receives its owner window through a
 * write-only property.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Calabash.UI.Common
{
    public interface IWindowViewModel : IViewModel, IDisposable, INotifyPropertyChanged
    {
        Window OwnerWindow { set; }
    }
}
