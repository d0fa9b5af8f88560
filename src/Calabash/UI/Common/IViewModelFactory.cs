/*
 * Builds a view model from a string key.
 */
namespace Calabash.UI.Common
{
    public interface IViewModelFactory
    {
        IViewModel Create(string key);
    }
}
