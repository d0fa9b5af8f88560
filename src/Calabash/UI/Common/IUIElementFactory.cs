using System.Windows;

namespace Calabash.UI.Common
{
    /// <summary>
    /// Builds a UI element from a resource name.
    /// </summary>
    public interface IUIElementFactory
    {
        /// <summary>
        /// 创建UI元素, 这是提供一个弹性的方法，从配置文件中就可以确定UI。
        /// 但是不能很强的适应不同数据模型，因为要进行恶心的类型绑定。
        /// 通过这个主方法来进行状态和UI创建之间的强强绑定，但是无法将状态解耦。
        /// 状态和UI, 以及逻辑之间必然需要一个整合机制。
        /// </summary>
        /// <param name="resourceName">使用name创建，我们认为name有确定的名称-类型映射, 该方法的实现可以从资源字典中查找由name定义的Template，以实现状态和UI的分离</param>
        FrameworkElement CreateUIElement(string resourceName);
    }
}
