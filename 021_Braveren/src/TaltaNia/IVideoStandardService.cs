/*
 * Supplies the default video standard and the default frame rate.
 */
namespace Braveren.TaltaNia
{
    using Braveren.AppFramework;

    public interface IVideoStandardService : IPublicInterface
    {
        VideoStandard GetDefaultVideoStandard();

        double GetDefaultFramerate();
    }
}
