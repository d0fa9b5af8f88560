/*
 * Describes a disposable, change-notifying view model that exposes the desktop and auxiliary audio
 * devices as read-only properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Calabash.UI.Common;

namespace RENTEVIA.Abstract
{
    public interface IAudioController : IViewModel, IDisposable, INotifyPropertyChanged
    {
        IAudioDevice DesktopAudioDevice { get; }

        IAudioDevice AuxAudioDevice { get; }
    }
}
