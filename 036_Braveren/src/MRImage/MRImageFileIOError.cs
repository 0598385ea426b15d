namespace MRImage
{
    /// <summary>
    /// The result of the last file operation of a MultiResJpgImage.
    /// </summary>
    internal enum MRImageFileIOError
    {
        NoError,
        OpenFailed,
        WriteFailed,
        ReadFailed,
        BadFormat,
    }
}
