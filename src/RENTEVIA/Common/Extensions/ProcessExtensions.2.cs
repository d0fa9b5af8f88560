namespace RENTEVIA.Common.Extensions
{
    #region ProcessExitCode

    public enum OutputType
    {
        Info = 0,
        Error = 1
    }

    public enum ProcessState
    {
        /// <summary>
        /// Complete is zero, so an unset state reads as Complete.
        /// </summary>
        Complete = 0, //完成
        Cancel = 1, //取消
        Error = 2, //异常
    }

    #endregion
}
