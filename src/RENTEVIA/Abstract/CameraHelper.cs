using System;

namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Camera helper that also reports camera activation changes.
    /// </summary>
    public interface ICameraHelper : ICameraStatusProvider
    {
        void AdjustSize();
    }

    /// <summary>
    /// 负责提供摄像头状态变更通知
    /// </summary>
    public interface ICameraStatusProvider
    {
        /// <summary>
        /// 激活状态变更
        /// </summary>
        event EventHandler ActivedChanged;

        /// <summary>
        /// 激活属性
        /// </summary>
        bool Actived { get; }
    }
}
