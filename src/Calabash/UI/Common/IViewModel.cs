namespace Calabash.UI.Common
{
    /// <summary>
    /// Marks a view model that the view model factory hands out by key.
    /// </summary>
    public interface IViewModel
    {
    }
}
