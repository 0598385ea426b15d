/*
 * Service that builds menu info for a DVD project menu in a given video format.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IDVDInfo : IPublicInterface
    {
        IDVDMenuInfo GetMenuInfo(IDVDProject dvdProject, IDVDMenu menu, VideoFormat videoFormat);
    }
}
