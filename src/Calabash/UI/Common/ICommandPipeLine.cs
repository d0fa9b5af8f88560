/*
 * Registers a command by name and hands back its routed UI command.
 */
using System.Windows.Input;

namespace Calabash.UI.Common
{
    /// <summary>
    /// 命令管线，用于管理自定义命令（自定义有个优点，就是可以获取动态命令列表）
    /// </summary>
    public interface ICommandPipeLine
    {
        RoutedUICommand Regist(string name);
    }
}
