/*
 * Creates or cancels auto-startup and reports its state through a property and a bool event.
 */
using System;
using Microsoft.Win32;

namespace RENTEVIA.Abstract
{
    public interface IAutoStartupService
    {
        void CreateStartup();

        void CacelStartup();

        bool IsAutoStartUp { get; }

        event EventHandler<bool> AutoStartupChanged;
    }
}
