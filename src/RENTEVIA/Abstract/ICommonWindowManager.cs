/*
 * Hands out commands that open the login, charge and Taobao stream code console windows, and one
 * that logs the user out.
 */
using System.Windows.Input;
using System.Security.AccessControl;
using System.Windows.Threading;
using System.Windows;
using DynamicExpresso;

namespace RENTEVIA.Abstract
{
    public interface ICommonWindowManager
    {
        ICommand ShowLoginWindow();

        ICommand CreateChargeWindow();

        ICommand CreateTaobaoStreamCodeConsoleWindow();

        ICommand UserLogout();
    }
}
