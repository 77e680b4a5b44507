namespace Domain.Models.AutomaticScripts
{
    /// <summary>
    /// Determine the image type extension.
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Portable Network Graphics.
        /// </summary>
        Png,
        /// <summary>
        /// Joint Photographic Experts Group.
        /// </summary>
        Jpg,
        /// <summary>
        /// Joint Photographic Experts Group.
        /// </summary>
        Jpeg,
        /// <summary>
        /// Bitmap image.
        /// </summary>
        Bmp
    }
}
