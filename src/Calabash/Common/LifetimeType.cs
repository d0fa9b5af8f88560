namespace Calabash.Common
{
    /// <summary>
    /// Lifetime a registered component has in the container.
    /// </summary>
    public enum LifetimeType
    {
        /// <summary>
        /// 单例
        /// </summary>
        Singleton,
        /// <summary>
        /// 与当前request/session绑定
        /// </summary>
        Scope,
        /// <summary>
        /// 每个函数
        /// </summary>
        InstancePerDependency
    }
}
