namespace RENTEVIA.Abstract
{
    /// <summary>
    /// The live-room beauty page.
    /// </summary>
    public interface ILiveRoomBeauty
    {
    }
}
