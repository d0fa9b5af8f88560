using System.Windows;

namespace Calabash.UI.Common
{
    /// <summary>
    /// CalabashRenteviaModule应当是实现为全局单例
    /// </summary>
    public interface ICalabashModule : IResourceDictionaryProvider, IUIElementFactory
    {
        /// <summary>
        /// Id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }
    }
}
