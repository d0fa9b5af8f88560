/*
 * Immutable download notifications: a DownloadMessage carries its type plus optional progress or
 * error text, and ProgressInfo holds a downloading flag with optional speed and size.
 */
using System;

namespace RENTEVIA.Abstract.Messages
{
    
    
    public class DownloadMessage
    {
        public DownloadMessageType Type { get; }
        public ProgressInfo ProgressInfo { get; }
        public string ErrorInfo { get; }
        /// <summary>
        /// Progress and error default to null, so new DownloadMessage(type) leaves both empty.
        /// </summary>
        public DownloadMessage(DownloadMessageType type, ProgressInfo progressInfo = null, string errorInfo = null)
        {
            Type = type;
            ProgressInfo = progressInfo;
            ErrorInfo = errorInfo;
        }
    }
    public class ProgressInfo
    {
        public bool IsDownloading { get; }
        public double? Speed { get; }
        public double? Size { get; }
        public ProgressInfo(bool isDownloading, double? speed, double? size)
        {
            IsDownloading = isDownloading;
            Speed = speed;
            Size = size;
        }
    }
}
