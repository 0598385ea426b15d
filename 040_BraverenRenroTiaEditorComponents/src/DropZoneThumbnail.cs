using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Thumbnail fetched at a chosen Position; whether the request runs async is decided per
    /// request from IsAsync.
    /// </summary>
    public class DropZoneThumbnail : DelayLoadedMrThumbnail
    {
        public DropZoneThumbnail()
        {
            Position = MTime.Zero;
            IsAsync = true;
        }

        public MTime Position { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the thumbnail is requested in async mode.
        /// Default is true
        /// </summary>
        public bool IsAsync { get; set; }


        protected override void SetImageParametersOverride(ref ImageParameters imgParam, ref ThumbnailRequestOptions requestOptions)
        {
            imgParam.Position = Position;

            if (IsAsync)
            {
                requestOptions |= ThumbnailRequestOptions.Asynchronous;
            }
            else
            {
                // Clearing the flag is needed as well as setting it, since requestOptions may
                // arrive with IsAsync already set.
                requestOptions &= ~ThumbnailRequestOptions.Asynchronous;
            }

        }
    }
}
