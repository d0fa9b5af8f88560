/*
 * Exposes the multi-push audio and video codes and the room list, with events for rooms added,
 * deleted or changed; a second interface exposes only a room list.
 */
using Calabash.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushConfig
    {
        IMultiPushAudioCode AudioCode { get; }

        IMultiPushVedioCode VedioCode { get; }

        IEnumerable<IMultiPushRoom> RoomsConfig { get; }

        event EventHandler<IMultiPushRoom> RoomAdd;

        event EventHandler<IMultiPushRoom> RoomDelete;

        event EventHandler<IMultiPushRoom> RoomChanged;
    }

    public interface IMultiPushPro
    {
        IEnumerable<IMultiPushRoom> RoomList { get; }
    }
}
