namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Desktop Image Edit type
    /// </summary>
    public enum ImgCorrectionEditType
    {
        /// <summary>
        /// Explicit values keep stored numbers stable.
        /// </summary>
        ImgCrop = 0,
        Straighten = 1,
        // The colour balance of the picture.
        ColorBalance = 2,
    }
}
