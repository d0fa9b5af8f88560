using System;
using System.ComponentModel;
using Calabash.UI.Common;

namespace Calabash.UI
{
    /// <summary>
    /// Base of the view models: change notification and disposal.
    /// </summary>
    public abstract class ViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void TriggerPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void Dispose()
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }
    }
}
