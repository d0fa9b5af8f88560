/*
 * Builds multi-push messages on the protocol response type. Each message carries a Cmd string, and
 * the derived shapes add error details, audio and video codes, full stream configurations, or
 * media playback position and duration. The dispatcher sends string messages and raises a bool
 * event when the OBS status changes.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Calabash.Protocol;
using RENTEVIA.Abstract.Messages;
using Calabash.UI.Common;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushDispactcher : IMultiPushProtocolReceiver
    {
        void Send(string message);

        event EventHandler<bool> OnObsStatusChanged;
    }

    public interface IMultiPushMessage : IRespMessage, IMessage
    {
        string Cmd { get; set; }
    }

    public interface IMultiErrorMessage : IMultiPushMessage
    {
        string StreamId { get; set; }

        string Message { get; set; }

        string Code { get; set; }
    }

    public interface IMultiPushCodeMessage : IMultiPushMessage
    {
        IMultiPushAudioCode AudioCode { get; }

        IMultiPushVedioCode VedioCode { get; }
    }

    public interface IMultiPushFullMessage : IMultiPushMessage
    {
        IMultiPushAudioCode AudioCode { get; }

        IMultiPushVedioCode VedioCode { get; }

        IEnumerable<IMultiPushStream> Streams { get; }
    }

    public interface IMultiPushMediaStatusMessage : IMultiPushMessage
    {
        string Id { get; set; }

        double CurPosition { get; set; }

        double Duration { get; set; }
    }
}
