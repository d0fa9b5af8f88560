/*
 * Exposes the current full multi-push OBS configuration and raises an event carrying each new one.
 */
using Calabash.Common;
using Calabash.Protocol;
using Calabash.Util.Win32;
using RENTEVIA.Abstract.Messages;
using System;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushObsConfigProvider
    {
        MultiPushFullMessage ObsMultiPushConfig { get; }

        event EventHandler<MultiPushFullMessage> ObsMultiPushConfigChanged;
    }
}
