/*
 * Exposes one Exit entry point that takes an untyped object argument.
 */
using System.Windows;

namespace RENTEVIA.Abstract
{
    public interface IExitService
    {
        void Exit(object obj);
    }
}
