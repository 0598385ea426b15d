/*
 * Callback that receives the new video format after it changes.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;


    public delegate void VideoFormatChangedDelegate(object sender, VideoFormat newVideoFormat);
}
