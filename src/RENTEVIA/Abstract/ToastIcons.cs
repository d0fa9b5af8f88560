/*
 * Toast icon kinds; None is 0, which makes it the default.
 */
namespace RENTEVIA.Abstract
{
    public enum ToastIcons
    {
        None = 0,
        Information = 1,
        Error = 2,
        Warning = 3,
        Busy = 4,
    }
}
