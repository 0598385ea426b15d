using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Adapter that exposes the IMG titler and its IDs.
    /// </summary>
    public interface IIMGAdapterModel : Braveren.AppFramework.IPublicInterface
    {
        /// <summary>
        /// Warning : do not own this V3 interface. If you want to Release : Query a new V3 interface before
        /// </summary>
        ITitler Titler { get; }

        /// <summary>
        /// Instance ID of the IMG adapter.
        /// </summary>
        int IMGInstanceID { get; }

        /// <summary>
        /// ID of the source.
        /// </summary>
        ID SourceID { get; }

        /// <summary>
        /// ID of the view.
        /// </summary>
        ID ViewID { get; }
    }
}
