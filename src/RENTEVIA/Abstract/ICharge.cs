namespace RENTEVIA.Abstract
{
    /// <summary>
    /// The charge (purchase) window's view model.
    /// </summary>
    public interface ICharge
    {
    }

    public interface IChargeRequestHandler : IRequestHandler
    {
    }

    public interface IChargeLoadHandler : ILoadHandler
    {
    }
}
