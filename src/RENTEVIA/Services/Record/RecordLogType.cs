using RENTEVIA.Abstract;
using System.Windows;

namespace RENTEVIA.Services.Record
{
    /// <summary>
    /// Open is zero, so an unset log type reads as Open.
    /// </summary>
    public enum RecordLogType
    {
        /// <summary>
        ///打开
        /// </summary>
        Open,

        /// <summary>
        ///开始
        /// </summary>
        Start,
    }
}
