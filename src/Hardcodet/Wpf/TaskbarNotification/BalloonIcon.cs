namespace Hardcodet.Wpf.TaskbarNotification {

    /// <summary>
    /// Provides icon types used in balloons.
    /// Wraps available values in "Shell_NotifyIcon.NOTIFYICONDATA"
    /// </summary>
    public enum BalloonIcon {

        /// <summary>
        /// Keep the numbers as listed, because they are the native balloon icon codes.
        /// </summary>
        None = 0,
        Info = 0x00000001,
        Warning = 0x00000002,
        Error = 0x00000003

    }

}
