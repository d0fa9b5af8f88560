/*
 * Describes a playlist item with an id, URL, integer duration and position percentage, and a
 * config made of a play mode and the media list.
 */
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushMedia
    {
        string Id { get; set; }

        string Url { get; set; }

        int Duration { get; set; }

        double PosPercent { get; set; }
    }

    public interface IMultiPushMediaConfig
    {
        int PlayMode { get; }

        IEnumerable<IMultiPushMedia> MediaList { get; }
    }
}
