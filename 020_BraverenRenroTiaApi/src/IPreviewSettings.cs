/*
 * Public contract that reports the video preview mode and holds a full-screen flag.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework;

    public interface IPreviewSettings : IPublicInterface
    {
        ShowVideoPreviewMode GetVideoPreviewMode();

        bool IsFullScreenMode { get; set; }
    }
}
