namespace RENTEVIA.Abstract
{
    /// <summary>
    /// Where a toast is placed.
    /// </summary>
    public enum ToastLocation
    {
        /// <summary>
        /// Centred along the top of the owner window, below its top by the margin; centred on the
        /// screen when there is no owner.
        /// </summary>
        OwnerTopCenter = 0,
    }
}
