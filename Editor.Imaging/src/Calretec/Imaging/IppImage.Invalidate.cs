namespace Calretec.Imaging
{
    public partial class IppImage
    {
        /// <summary>
        /// Raised by Invalidate when the pixels were changed in place.
        /// </summary>
        public event EventHandler Invalidated;

        /// <summary>
        /// Tells listeners that the pixels changed.
        /// </summary>
        public void Invalidate() => Invalidated?.Invoke(this, EventArgs.Empty);
    }
}
